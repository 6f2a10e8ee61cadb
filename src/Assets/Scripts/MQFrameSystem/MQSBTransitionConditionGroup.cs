/*
 * Decides when a story frame may end by tracking one group of transition conditions for an
 * MQSBFrameController. StartConditionMonitor resets every condition, subscribes to the sources the
 * enabled ones depend on (dialog, zones, state machines, timers, global time, receivables, other
 * stories) and evaluates them once. StopConditionMonitor undoes those subscriptions. Event
 * conditions are latched true by MarkConditionsMet when their event arrives, while state
 * conditions are recomputed by UpdateStateConditions on every check. When all enabled conditions
 * hold, OnConditionsMet stops monitoring and tells the controller, but only if it is still on the
 * frame that was current at start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A set of transition conditions of a frame: when all its enabled conditions are met, the controller moves on.
// While monitoring, the group observes what its conditions are about (it is a TTIObserver owned by the controller's object).
[Serializable]
public class MQSBTransitionConditionGroup : TTIObserver
{
    public int _groupNumber;
    /// <summary>
    /// Besides their settings, this class writes the conditions' runtime fields _conditionMet,
    /// _timerState and _timerCoroutine, so these objects carry the state of the current activation.
    /// </summary>
    public List<MQSBTransitionCondition> _conditions = new List<MQSBTransitionCondition>();

    MQSBFrameController _controller;
    /// <summary>
    /// The frame the monitor was started for, so OnConditionsMet can drop results that arrive after
    /// the controller has moved to another frame.
    /// </summary>
    int _frameIndex;
    /// <summary>
    /// Gates MarkConditionsMet and CheckConditions, so callbacks that still arrive after
    /// StopConditionMonitor change nothing.
    /// </summary>
    bool _monitoring;
    /// <summary>
    /// Handle of the deferred "met at start" notification, kept so StopConditionMonitor can cancel
    /// it before it runs.
    /// </summary>
    Coroutine _metAtStartRoutine;

    /// <summary>
    /// These flags and references record what was subscribed, so StopWatching removes exactly those
    /// observers and conditions sharing a source subscribe only once.
    /// </summary>
    bool _watchingDialog;
    MQZoneManager _zoneManager;
    bool _watchingZones;
    MQDoorZoneManager _doorZoneManager;
    bool _watchingDoorZones;
    MQGlobalTime _globalTime;
    MQSBStoryManager _storyManager;
    /// <summary>
    /// The lists dedupe subscriptions per story, state machine and receivable, and give
    /// StopWatching what to unregister.
    /// </summary>
    List<MQSBStoryManager.StoryID> _watchedStories = new List<MQSBStoryManager.StoryID>();
    List<TTStateMachineBehaviour> _watchedStateMachines = new List<TTStateMachineBehaviour>();
    List<MQReceivableBehaviour> _watchedReceivables = new List<MQReceivableBehaviour>();

    public GameObject GetObserverOwnerGameObject()
    {
        // Null until StartConditionMonitor has been called.
        return _controller != null ? _controller.gameObject : null;
    }

    // Starts watching the conditions. Returns true if they are all met already: the controller is then told on the next frame.
    public bool StartConditionMonitor(MQSBFrameController controller)
    {
        // Clears any earlier subscriptions and pending coroutine first, so starting twice never
        // leaves duplicate observers.
        StopConditionMonitor();

        _controller = controller;
        _frameIndex = controller.GetCurrentFrameIndex();
        _monitoring = true;

        bool anyEnabled = false;
        foreach (MQSBTransitionCondition cond in _conditions)
        {
            // Every condition, enabled or not, is reset, so results latched in an earlier
            // activation of this frame don't carry over.
            cond._conditionMet = false;
            if (cond._enabled)
            {
                anyEnabled = true;
                StartWatching(cond);
            }
        }

        if (!anyEnabled)
        {
            // nothing to wait for: this group never moves the story on
            return false;
        }

        // State conditions must be read now because no event may ever come for a state that
        // already holds. Conditions set true inside StartWatching (finished dialog, zero timer,
        // ForceNext, story already at the frame) count here too.
        UpdateStateConditions();
        if (AllConditionsMet())
        {
            // Observers are dropped at once, but the notification waits one frame. _monitoring
            // stays true so the deferred OnConditionsMet still passes its frameIsCurrent check.
            StopWatching();
            _metAtStartRoutine = _controller.StartCoroutine(ConditionsMetAtStartRoutine());
            return true;
        }

        return false;
    }

    public void StopConditionMonitor()
    {
        // Cleared before the null check, so a group that was never started also ignores events.
        _monitoring = false;

        // Without a controller nothing was ever subscribed or started.
        if (_controller == null)
        {
            return;
        }

        if (_metAtStartRoutine != null)
        {
            _controller.StopCoroutine(_metAtStartRoutine);
            _metAtStartRoutine = null;
        }

        StopWatching();
    }

    // The proxy clones have been swapped for the real inventory items: the conditions name the real items too
    public void UpdateProxyReferences()
    {
        // Only _stateObject and _receivable are remapped. The receivable is reassigned only when
        // its object actually changed, and then by GetComponent on the real item, which gives null
        // if that item has no MQReceivableBehaviour.
        foreach (MQSBTransitionCondition cond in _conditions)
        {
            if (cond._stateObject != null)
            {
                cond._stateObject = GetRealObjectForProxyClone(cond._stateObject);
            }

            if (cond._receivable != null)
            {
                GameObject receivableObj = GetRealObjectForProxyClone(cond._receivable.gameObject);
                if (receivableObj != cond._receivable.gameObject)
                {
                    cond._receivable = receivableObj.GetComponent<MQReceivableBehaviour>();
                }
            }
        }
    }

    /// <summary>
    /// Non-clones pass through unchanged. A clone is mapped through the MQSBProxyObject on its
    /// parent to the inventory item with the same key, falling back to the clone itself, with an
    /// error logged, when no such item exists.
    /// </summary>
    static GameObject GetRealObjectForProxyClone(GameObject obj)
    {
        if (!MQSBFrame.IsObjectProxyClone(obj))
        {
            return obj;
        }

        MQSBProxyObject proxScript = obj.transform.parent.GetComponent<MQSBProxyObject>();
        MQItem itemRef = MQInventory.instance.GetItemByKey(proxScript._itemKey);
        if (itemRef == null)
        {
            Debug.LogError("Proxy object with item key not found: " + proxScript._itemKey);
            return obj;
        }

        return itemRef.gameObject;
    }

    // ---------------------------------------------------------------------
    // Watching

    void StartWatching(MQSBTransitionCondition cond)
    {
        // Subscribes to the source one enabled condition depends on, or sets _conditionMet
        // directly where the answer is already known.
        switch (cond._type)
        {
            case MQSBTransitionCondition.Type.Dialog:
                List<MQSBFrame.DialogLine> lines = _controller.GetCurrentFrame()._dialogLines;
                // The group waits for the controller's DialogFinished event only while MQDialog's
                // running dialog is this frame's own line list.
                if (lines.Count == 0 || MQDialog.instance == null || MQDialog.instance.runningDialog != lines)
                {
                    // the frame has no dialogue, or it has already ended
                    cond._conditionMet = true;
                }
                else if (!_watchingDialog)
                {
                    _controller.RegisterObserver(MQSBFrameController.Event.DialogFinished, OnDialogFinished);
                    _watchingDialog = true;
                }
                break;

            case MQSBTransitionCondition.Type.ZoneChange:
                // Without a zone manager nothing is subscribed: Entered conditions can then never
                // be met, and UpdateStateConditions leaves the other zone modes false.
                if (!_watchingZones)
                {
                    _zoneManager = MQZoneManager.instance;
                    if (_zoneManager != null)
                    {
                        MQZoneManager.RegisterAllObserver(OnZoneChanged);
                        _watchingZones = true;
                    }
                }
                break;

            case MQSBTransitionCondition.Type.DoorZoneChange:
                if (!_watchingDoorZones)
                {
                    _doorZoneManager = MQDoorZoneManager.instance;
                    if (_doorZoneManager != null)
                    {
                        MQDoorZoneManager.RegisterAllObserver(OnDoorZoneChanged);
                        _watchingDoorZones = true;
                    }
                }
                break;

            case MQSBTransitionCondition.Type.ObjectState:
                // -1 marks an unchosen state; the condition is still watched and compared against
                // -1.
                if (cond._state == -1)
                {
                    Debug.LogWarning("ObjectState condition without a state in frame " + _frameIndex + " of " + _controller.name, _controller);
                }
                // The state machine is looked up again on each check; if it can't be found, the
                // condition stays false.
                TTStateMachineBehaviour stateMachine = FindStateMachine(cond);
                if (stateMachine == null)
                {
                    Debug.LogError("ObjectState condition: state machine \"" + cond._stateMachine + "\" not found on " + (cond._stateObject != null ? cond._stateObject.name : "(no object)"), _controller);
                }
                else
                {
                    WatchStateMachine(stateMachine);
                }
                break;

            case MQSBTransitionCondition.Type.Timer:
                // A non-positive time finishes at once. Otherwise a coroutine on the controller
                // latches just this condition, e.g. _timerTime 2.5 gives a result about 2.5 s
                // after the frame starts.
                cond._timerState = MQSBTransitionCondition.TimerState.Started;
                if (cond._timerTime <= 0)
                {
                    cond._timerState = MQSBTransitionCondition.TimerState.Finished;
                    cond._conditionMet = true;
                }
                else
                {
                    cond._timerCoroutine = _controller.StartCoroutine(TimerRoutine(cond));
                }
                break;

            case MQSBTransitionCondition.Type.GlobalTime:
                // _globalTime doubles as the subscribed flag, so several GlobalTime conditions
                // share one pair of observers. If no instance exists, it stays null and the next
                // GlobalTime condition tries again.
                if (_globalTime == null)
                {
                    _globalTime = MQGlobalTime.instance;
                    if (_globalTime == null)
                    {
                        Debug.LogError("GlobalTime condition: no MQGlobalTime in the scene", _controller);
                    }
                    else
                    {
                        // Both events only re-run CheckConditions; the time comparison itself is
                        // done in UpdateStateConditions.
                        MQGlobalTime.RegisterObserver(MQGlobalTime.GlobalTimeEvent.Tick, OnGlobalTimeEvent);
                        MQGlobalTime.RegisterObserver(MQGlobalTime.GlobalTimeEvent.HasHitTargetTime, OnGlobalTimeEvent);
                    }
                }
                break;

            case MQSBTransitionCondition.Type.Placement:
                // Each receivable gets one observer, however many Placement conditions name it.
                if (cond._receivable == null)
                {
                    Debug.LogError("Placement condition without a receivable in frame " + _frameIndex + " of " + _controller.name, _controller);
                }
                else if (!_watchedReceivables.Contains(cond._receivable))
                {
                    cond._receivable.RegisterObserver(OnReceivableChanged);
                    _watchedReceivables.Add(cond._receivable);
                }
                break;

            case MQSBTransitionCondition.Type.ZoneTimePeriod:
                // ZoneTimePeriod needs the manager only to find its MQZone; time period changes
                // arrive through that zone's own state machine events.
                if (_zoneManager == null)
                {
                    _zoneManager = MQZoneManager.instance;
                }
                MQZone zone = FindZone(cond._zoneToCheckTimePeriod);
                if (zone == null)
                {
                    Debug.LogError("ZoneTimePeriod condition: zone " + cond._zoneToCheckTimePeriod + " not found", _controller);
                }
                else
                {
                    WatchStateMachine(zone);
                }
                break;

            case MQSBTransitionCondition.Type.TriggerByFrame:
                _storyManager = MQSBStoryManager.instance;
                if (_storyManager == null)
                {
                    Debug.LogError("TriggerByFrame condition: no MQSBStoryManager in the scene", _controller);
                }
                else
                {
                    // Several conditions about the same story share one OnStoryFrame observer,
                    // which matches each against the frame name that was posted.
                    if (!_watchedStories.Contains(cond._storyID))
                    {
                        _storyManager.RegisterObserver(cond._storyID, OnStoryFrame);
                        _watchedStories.Add(cond._storyID);
                    }
                    // the other story may be at that frame already
                    cond._conditionMet = _storyManager.GetLastFrameName(cond._storyID) == cond._triggerFrameName;
                }
                break;

            case MQSBTransitionCondition.Type.ForceNext:
                // ForceNext has no source and holds from the start, so a group whose only enabled
                // condition is ForceNext finishes one frame after its frame begins.
                cond._conditionMet = true;
                break;
        }
    }

    /// <summary>
    /// An object used by several conditions, or by both ObjectState and ZoneTimePeriod, gets a
    /// single observer.
    /// </summary>
    void WatchStateMachine(TTStateMachineBehaviour stateMachine)
    {
        if (!_watchedStateMachines.Contains(stateMachine))
        {
            stateMachine.RegisterAllObserver(OnStateMachineChanged);
            _watchedStateMachines.Add(stateMachine);
        }
    }

    /// <summary>
    /// Undoes every subscription recorded by StartWatching and stops running timers; the
    /// conditions' _conditionMet values are left as they are.
    /// </summary>
    void StopWatching()
    {
        foreach (MQSBTransitionCondition cond in _conditions)
        {
            if (cond._timerCoroutine != null)
            {
                _controller.StopCoroutine(cond._timerCoroutine);
                cond._timerCoroutine = null;
            }
        }

        if (_watchingDialog)
        {
            _controller.RemoveObserver(MQSBFrameController.Event.DialogFinished, OnDialogFinished);
            _watchingDialog = false;
        }

        if (_watchingZones)
        {
            // The observer is removed only if the manager was found when subscribing; the flag is
            // cleared either way.
            if (_zoneManager != null)
            {
                MQZoneManager.RemoveAllObserver(OnZoneChanged);
            }
            _watchingZones = false;
        }

        if (_watchingDoorZones)
        {
            if (_doorZoneManager != null)
            {
                MQDoorZoneManager.RemoveAllObserver(OnDoorZoneChanged);
            }
            _watchingDoorZones = false;
        }

        if (_globalTime != null)
        {
            MQGlobalTime.RemoveObserver(MQGlobalTime.GlobalTimeEvent.Tick, OnGlobalTimeEvent);
            MQGlobalTime.RemoveObserver(MQGlobalTime.GlobalTimeEvent.HasHitTargetTime, OnGlobalTimeEvent);
        }
        _globalTime = null;

        if (_storyManager != null)
        {
            foreach (MQSBStoryManager.StoryID story in _watchedStories)
            {
                _storyManager.RemoveObserver(story, OnStoryFrame);
            }
        }
        // Clearing these lists and references lets the next StartConditionMonitor subscribe
        // afresh.
        _watchedStories.Clear();
        _storyManager = null;

        foreach (TTStateMachineBehaviour stateMachine in _watchedStateMachines)
        {
            // Watched objects that Unity has destroyed since compare equal to null and are
            // skipped.
            if (stateMachine != null)
            {
                stateMachine.RemoveAllObserver(OnStateMachineChanged);
            }
        }
        _watchedStateMachines.Clear();

        foreach (MQReceivableBehaviour receivable in _watchedReceivables)
        {
            if (receivable != null)
            {
                receivable.RemoveObserver(OnReceivableChanged);
            }
        }
        _watchedReceivables.Clear();
    }

    // ---------------------------------------------------------------------
    // Observers

    void OnDialogFinished(MQSBFrameController.Event controllerEvent)
    {
        // The controller's event carries no condition data, so every enabled Dialog condition in
        // the group is latched.
        MarkConditionsMet(cond => cond._type == MQSBTransitionCondition.Type.Dialog);
        CheckConditions();
    }

    void OnZoneChanged(MQZoneManager.Zone zone)
    {
        // The event latches only Entered conditions for that zone; other zone modes are recomputed
        // from currentZone in UpdateStateConditions.
        MarkConditionsMet(cond => cond._type == MQSBTransitionCondition.Type.ZoneChange &&
            cond._zoneChange == MQSBTransitionCondition.ZoneChange.Entered &&
            cond._zone == zone);
        CheckConditions();
    }

    void OnDoorZoneChanged(MQDoorZoneManager.DoorZone doorZone)
    {
        MarkConditionsMet(cond => cond._type == MQSBTransitionCondition.Type.DoorZoneChange &&
            cond._doorZoneChange == MQSBTransitionCondition.DoorZoneChange.Entered &&
            cond._doorZone == doorZone);
        CheckConditions();
    }

    void OnStateMachineChanged(TTStateMachineBehaviour stateMachine)
    {
        // Nothing is latched here; CheckConditions rereads ObjectState and ZoneTimePeriod
        // conditions from the current states.
        CheckConditions();
    }

    void OnGlobalTimeEvent(MQGlobalTime.GlobalTimeEvent timeEvent)
    {
        CheckConditions();
    }

    void OnReceivableChanged(MQReceivableBehaviour receivable)
    {
        // Only AnythingPlaced is latched by a receivable event; RecievableFull and AllAcceptable
        // are reread in UpdateStateConditions.
        MarkConditionsMet(cond => cond._type == MQSBTransitionCondition.Type.Placement &&
            cond._receivableAction == MQSBTransitionCondition.ReceivableAction.AnythingPlaced &&
            cond._receivable == receivable);
        CheckConditions();
    }

    void OnStoryFrame(MQSBStoryManager.StoryID story)
    {
        // A late call after StopWatching has cleared the manager is ignored.
        if (_storyManager == null)
        {
            return;
        }

        // A condition latched by an earlier posted frame stays met even after the story has moved
        // past that frame, because latching only ever sets true.
        string frameName = _storyManager.GetLastFrameName(story);
        MarkConditionsMet(cond => cond._type == MQSBTransitionCondition.Type.TriggerByFrame &&
            cond._storyID == story &&
            cond._triggerFrameName == frameName);
        CheckConditions();
    }

    IEnumerator TimerRoutine(MQSBTransitionCondition cond)
    {
        yield return new WaitForSeconds(cond._timerTime);

        // Clearing the handle keeps StopWatching from stopping a coroutine that has already
        // finished its wait.
        cond._timerCoroutine = null;
        cond._timerState = MQSBTransitionCondition.TimerState.Finished;
        // The match is by reference, so only this timer is latched and not other Timer conditions.
        MarkConditionsMet(c => c == cond);
        CheckConditions();
    }

    IEnumerator ConditionsMetAtStartRoutine()
    {
        // the frame finishes starting first (its start-of-frame events), then the story moves on
        yield return null;

        // Cleared before OnConditionsMet so that the StopConditionMonitor inside it doesn't stop
        // this running coroutine.
        _metAtStartRoutine = null;
        OnConditionsMet();
    }

    // ---------------------------------------------------------------------
    // Evaluating

    void MarkConditionsMet(Predicate<MQSBTransitionCondition> match)
    {
        if (!_monitoring)
        {
            return;
        }

        foreach (MQSBTransitionCondition cond in _conditions)
        {
            // Disabled conditions are never latched.
            if (cond._enabled && match(cond))
            {
                cond._conditionMet = true;
            }
        }
    }

    /// <summary>
    /// Runs after every latch: state conditions are recomputed first, so the all-met test sees
    /// current values.
    /// </summary>
    void CheckConditions()
    {
        if (!_monitoring)
        {
            return;
        }

        UpdateStateConditions();
        if (AllConditionsMet())
        {
            OnConditionsMet();
        }
    }

    void OnConditionsMet()
    {
        MQSBFrameController controller = _controller;
        // Computed before StopConditionMonitor clears _monitoring. For example, a group started on
        // frame 3 whose result arrives while the controller is on frame 4 stops monitoring but
        // does not notify.
        bool frameIsCurrent = _monitoring && !controller.HasFinished() && controller.GetCurrentFrameIndex() == _frameIndex;

        StopConditionMonitor();

        if (frameIsCurrent)
        {
            controller.OnTransitionConditionsMet(this);
        }
    }

    /// <summary>
    /// False when no condition is enabled, so a group with all conditions disabled never fires;
    /// otherwise true only if every enabled condition is met.
    /// </summary>
    bool AllConditionsMet()
    {
        bool anyEnabled = false;
        foreach (MQSBTransitionCondition cond in _conditions)
        {
            if (!cond._enabled)
            {
                continue;
            }
            if (!cond._conditionMet)
            {
                return false;
            }
            anyEnabled = true;
        }
        return anyEnabled;
    }

    // The conditions about how things are (not about something that happened) are looked at anew each time
    void UpdateStateConditions()
    {
        foreach (MQSBTransitionCondition cond in _conditions)
        {
            if (!cond._enabled)
            {
                continue;
            }

            switch (cond._type)
            {
                case MQSBTransitionCondition.Type.ZoneChange:
                    // Entered is latched by events and left alone here. For the other modes, "is
                    // the current zone" must equal "mode is Inside", so a non-Inside mode holds
                    // while the player is in any other zone; without a manager the condition stays
                    // false.
                    if (cond._zoneChange != MQSBTransitionCondition.ZoneChange.Entered)
                    {
                        bool inside = _zoneManager != null && _zoneManager.currentZone == cond._zone;
                        cond._conditionMet = _zoneManager != null &&
                            inside == (cond._zoneChange == MQSBTransitionCondition.ZoneChange.Inside);
                    }
                    break;

                case MQSBTransitionCondition.Type.DoorZoneChange:
                    if (cond._doorZoneChange != MQSBTransitionCondition.DoorZoneChange.Entered)
                    {
                        bool inside = _doorZoneManager != null && _doorZoneManager.currentZone == cond._doorZone;
                        cond._conditionMet = _doorZoneManager != null &&
                            inside == (cond._doorZoneChange == MQSBTransitionCondition.DoorZoneChange.Inside);
                    }
                    break;

                case MQSBTransitionCondition.Type.ObjectState:
                    cond._conditionMet = IsObjectStateMet(cond);
                    break;

                case MQSBTransitionCondition.Type.GlobalTime:
                    if (_globalTime != null)
                    {
                        DateTime now = MQGlobalTime.GlobalTime.GetTime();
                        DateTime target = cond._targetTime.GetTime();
                        // _greaterThanOrEqual picks the side of the target that counts: true holds
                        // from the target time on, false only before it. Without MQGlobalTime the
                        // value isn't touched.
                        cond._conditionMet = cond._greaterThanOrEqual ? now >= target : now < target;
                    }
                    break;

                case MQSBTransitionCondition.Type.Placement:
                    if (cond._receivable != null)
                    {
                        if (cond._receivableAction == MQSBTransitionCondition.ReceivableAction.RecievableFull)
                        {
                            cond._conditionMet = IsReceivableFull(cond._receivable);
                        }
                        else if (cond._receivableAction == MQSBTransitionCondition.ReceivableAction.AllAcceptable)
                        {
                            // A receivable with no acceptable list counts as satisfied.
                            cond._conditionMet = cond._receivable._acceptableObjects == null || cond._receivable.ContainsAllAcceptableObjects();
                        }
                    }
                    break;

                case MQSBTransitionCondition.Type.ZoneTimePeriod:
                    MQZone zone = FindZone(cond._zoneToCheckTimePeriod);
                    // Met while the zone's state equals the required time period; a missing zone
                    // or manager gives false.
                    cond._conditionMet = zone != null && zone.activeState == cond._zoneTimePeriod;
                    break;
            }
        }
    }

    /// <summary>
    /// The current state is compared as an int, so enum states compare by underlying value.
    /// HasState wants a match and any other mode wants a mismatch; e.g. _state 2 and current 2 meet
    /// only HasState.
    /// </summary>
    bool IsObjectStateMet(MQSBTransitionCondition cond)
    {
        TTStateMachineBehaviour stateMachine = FindStateMachine(cond);
        if (stateMachine == null)
        {
            return false;
        }

        object state = MQSBFrameData.GetStateMachineState(stateMachine);
        bool hasState = state != null && Convert.ToInt32(state) == cond._state;
        return hasState == (cond._stateMode == MQSBTransitionCondition.ObjectState.HasState);
    }

    /// <summary>
    /// With no component name, the first TTStateMachineBehaviour on the object is used; otherwise
    /// the component of that type name, which gives null if it isn't a TTStateMachineBehaviour.
    /// </summary>
    static TTStateMachineBehaviour FindStateMachine(MQSBTransitionCondition cond)
    {
        if (cond._stateObject == null)
        {
            return null;
        }
        if (string.IsNullOrEmpty(cond._stateMachine))
        {
            return cond._stateObject.GetComponent<TTStateMachineBehaviour>();
        }
        return cond._stateObject.GetComponent(cond._stateMachine) as TTStateMachineBehaviour;
    }

    static bool IsReceivableFull(MQReceivableBehaviour receivable)
    {
        // In this branch, _objectLimit 0 never counts as full; limit 3 with 3 children does. With
        // target locations, full means RoomForMoreObjects is false.
        if (receivable._targetPlacementLocations == null || receivable._targetPlacementLocations.Length == 0)
        {
            // not started yet: it places on itself
            return receivable._objectLimit != 0 && receivable.ReceivableChildCount(receivable.gameObject) >= receivable._objectLimit;
        }
        return !receivable.RoomForMoreObjects();
    }

    /// <summary>
    /// Linear search that returns the first zone component with the matching ID, or null.
    /// </summary>
    MQZone FindZone(MQZoneManager.Zone zoneID)
    {
        if (_zoneManager == null)
        {
            return null;
        }
        foreach (MQZone zone in _zoneManager.GetAllZoneComponents())
        {
            if (zone._zone == zoneID)
            {
                return zone;
            }
        }
        return null;
    }
}
