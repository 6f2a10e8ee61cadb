/*
 * Serializable data for one story transition condition. _type chooses which group of fields below
 * applies, and _enabled and _conditionMet hold the switch and the current result. The enums list
 * the condition kinds and their sub-modes.
 */
using UnityEngine;

[System.Serializable]
public class MQSBTransitionCondition
{
    public Type _type;           // Main type of the condition
    public bool _enabled = true;
    public bool _conditionMet;   // determines if the condition is met

    // ZoneChange
    public MQZoneManager.Zone _zone;
    public ZoneChange _zoneChange;

    // DoorZone
    public MQDoorZoneManager.DoorZone _doorZone;
    public DoorZoneChange _doorZoneChange;

    // ObjectState
    public ObjectState _stateMode;
    public GameObject _stateObject;
    public string _stateMachine;
    public int _state = -1;
    
    // Timer
    public TimerState _timerState;
    /// <summary>
    /// A Coroutine handle exists only at runtime, and Unity does not serialize it with the rest of
    /// the condition.
    /// </summary>
    public Coroutine _timerCoroutine;
    public float _timerTime;

    // GlobalTime
    public MQTime _targetTime;
    public bool _greaterThanOrEqual = true;

    // Placement
    public MQReceivableBehaviour _receivable;
    public ReceivableAction _receivableAction;

    // DialogEnded
    public bool _allDialogEnded = true;

    // ZoneTimePeriod
    public MQZoneManager.Zone _zoneToCheckTimePeriod;
    public MQZoneManager.TimePeriod _zoneTimePeriod;

    // TriggerByFrame
    public MQSBStoryManager.StoryID _storyID;
    public string _triggerFrameName = string.Empty;

    /// <summary>
    /// Unity stores enum fields by their integer value, so inserting or reordering members changes
    /// the meaning of conditions already saved. New kinds belong at the end.
    /// </summary>
    public enum Type
    {
        Dialog,
        ZoneChange,
        ObjectState,
        Timer,
        GlobalTime,
        Placement,
        ForceNext,
        DoorZoneChange,
        ZoneTimePeriod,
        TriggerByFrame,
    }

    public enum ZoneChange
    {
        Entered,
        Inside,
        NotInside
    }

    public enum DoorZoneChange
    {
        Entered,
        Inside,
        NotInside
    }

    public enum ObjectState
    {
        HasState,
        NotState
    }

    public enum TimerState
    {
        Started,
        Finished
    }

    public enum ReceivableAction
    {
        AnythingPlaced,
        RecievableFull,
        AllAcceptable
    }
}
