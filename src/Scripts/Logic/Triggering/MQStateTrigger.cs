/*
 * Maps state machine components on a target object to the states they should switch to, and
 * applies them all when a subclass calls TriggerStateChange. For saving, the mapping is kept as
 * three parallel lists keyed by component type name: target state and toggle state. In the editor
 * the Get, Set and Remove methods edit those lists. In play mode Awake resolves them into a
 * dictionary keyed by the actual components, and the same methods edit that dictionary instead. A
 * flag pair lets the script switch itself off while no camera sees the object.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MQStateTrigger : MonoBehaviour
{
    public GameObject                       _targetObject;
    public MQTransformAction                _runActionOnTrigger;

    [HideInInspector]
    private bool                            _hideObjectWhenInvisible = false;
    private bool                            _isBeingHidden;

    public bool shouldObjectDisableWhenInvisible {
        get{ return _hideObjectWhenInvisible; }
        set{ _hideObjectWhenInvisible = value; }
    }
    
    /// <summary>
    /// True only when the script is enabled and its runtime class has no TTKeepEnabledWhenInvisible
    /// attribute, so a subclass opts out by carrying the attribute.
    /// </summary>
    public bool DisableScriptOffscreenByDefault()
    {
        TTKeepEnabledWhenInvisible shouldKeepEnabled = (TTKeepEnabledWhenInvisible)Attribute.GetCustomAttribute(this.GetType(), typeof(TTKeepEnabledWhenInvisible));
        return this.enabled && shouldKeepEnabled == null;
    }

    /// <summary>
    /// One resolved mapping. When the machine is already in newState, toggleState is used instead;
    /// a negative toggleState turns toggling off.
    /// </summary>
    [System.Serializable]
    public class StateTrigger
    {
        [SerializeField]
        public TTStateMachineBehaviour         stateMachine;
        [SerializeField]
        public int                             newState;
        [SerializeField]
        public int                             toggleState;

        public StateTrigger(TTStateMachineBehaviour stateMachine, int newState, int toggleState)
        {
            this.stateMachine = stateMachine;
            this.newState = newState;
            this.toggleState = toggleState;
        }
    }

    /// <summary>
    /// Built only by LoadTriggerStates in play mode. Outside play mode it stays null and the lists
    /// below hold the data.
    /// </summary>
    public Dictionary<TTStateMachineBehaviour, StateTrigger>   _triggerToStates;
    /// <summary>
    /// Entry i of the three lists forms one mapping. The toggle list can be shorter than the key
    /// list, so every method pads it with -1 before indexing it.
    /// </summary>
    [SerializeField][HideInInspector]
    private List<string>                              _triggerToStatesKeys = new List<string>();
    [SerializeField][HideInInspector]
    private List<int>                                 _triggerToStatesValues = new List<int>();
    [SerializeField] [HideInInspector]
    private List<int>                                 _triggerToStatesToggleValues = new List<int>();

    protected virtual void Awake()
    {
        if(Application.isPlaying)
        {
            LoadTriggerStates();
        }
    }

    // Use this for initialization
    protected virtual void Start ()
    {

    }

    public bool Loaded()
    {
        return _triggerToStates != null;
    }

    /// <summary>
    /// Unless the change comes from the visibility handlers, enabling re-reads the default and
    /// disabling clears the flag. A script switched off by hand is therefore not switched back on
    /// when it becomes visible.
    /// </summary>
    protected virtual void OnEnable()
    {
        if(!_isBeingHidden)
        {
            _hideObjectWhenInvisible = DisableScriptOffscreenByDefault();
        }
    }

    protected virtual void OnDisable()
    {
        if(!_isBeingHidden)
        {
            _hideObjectWhenInvisible = false;
        }
    }

    /// <summary>
    /// _isBeingHidden wraps the enabled change so the OnEnable and OnDisable it causes leave
    /// _hideObjectWhenInvisible untouched.
    /// </summary>
    private void OnBecameVisible()
    {
        if(_hideObjectWhenInvisible)
        {
            _isBeingHidden = true;
            this.enabled = true;
            _isBeingHidden = false;
        }
    }
    private void OnBecameInvisible()
    {
        if(_hideObjectWhenInvisible)
        {
            _isBeingHidden = true;
            this.enabled = false;
            _isBeingHidden = false;
        }
    }

    /// <summary>
    /// Resolves each saved entry to the first component on the target whose type name equals the
    /// key. Entries with no matching component or a negative state are skipped. Dictionary.Add
    /// throws if two entries resolve to the same component; the edit-mode setter avoids this by
    /// updating an existing key instead of appending.
    /// </summary>
    private void LoadTriggerStates()
    {
        _triggerToStates = new Dictionary<TTStateMachineBehaviour, StateTrigger>();
        if(_targetObject == null)
        {
            Debug.LogWarning("MQStateTrigger on GameObject \"" + name + "\" has no target object", gameObject);
            return;
        }

        TTStateMachineBehaviour[] triggerableBehaviours = _targetObject.GetComponents<TTStateMachineBehaviour>();
        
        // The padding keeps the toggle index valid, and the loop stops at the shorter of keys and
        // values.
        while(_triggerToStatesToggleValues.Count < _triggerToStatesKeys.Count)
        {
            _triggerToStatesToggleValues.Add(-1);
        }
        for(int i = 0; i < _triggerToStatesKeys.Count && i < _triggerToStatesValues.Count; i++)
        {
            TTStateMachineBehaviour stateMachine = null;
            foreach(TTStateMachineBehaviour behave in triggerableBehaviours)
            {
                if(_triggerToStatesKeys[i] == behave.GetType().ToString())
                {
                    stateMachine = behave;
                    break;
                }
            }

            if(stateMachine != null && _triggerToStatesValues[i] >= 0)
            {
                StateTrigger stateTrigger = new StateTrigger(stateMachine, _triggerToStatesValues[i], _triggerToStatesToggleValues[i]);
                _triggerToStates.Add(stateMachine, stateTrigger);
            }
        }
    }

    /// <summary>
    /// In play mode this returns the live entry or null. In the editor it builds a new StateTrigger
    /// from the lists on each call, so changing its fields saves nothing.
    /// </summary>
    public StateTrigger GetTriggerTarget(TTStateMachineBehaviour triggerTarget)
    {
        if(Application.isPlaying)
        {
            StateTrigger trigger = null;
            if(_triggerToStates.TryGetValue(triggerTarget, out trigger))
            {
                return trigger;
            }

            return null;
        }
        else
        {
            string keyName = triggerTarget.GetType().ToString();
            int keyIndex = -1;
            for(int i = 0; i < _triggerToStatesKeys.Count; i++)
            {
                if(_triggerToStatesKeys[i] == keyName)
                {
                    keyIndex = i;
                    break;
                }
            }
            if(keyIndex == -1)
            {
                return null;
            }
            while(_triggerToStatesToggleValues.Count < _triggerToStatesKeys.Count)
            {
                _triggerToStatesToggleValues.Add(-1);
            }
            return new StateTrigger(triggerTarget, _triggerToStatesValues[keyIndex], _triggerToStatesToggleValues[keyIndex]);
        }
    }

    /// <summary>
    /// A negative stateValue removes the mapping; otherwise the mapping is added or overwritten.
    /// Play mode edits only the dictionary, so changes made while playing are not written to the
    /// saved lists.
    /// </summary>
    public void SetTriggerTarget(TTStateMachineBehaviour triggerTarget, int stateValue = -1, int toggleState = -1)
    {
        if(Application.isPlaying)
        {
            StateTrigger trigger = new StateTrigger(triggerTarget, stateValue, toggleState);
            if(stateValue < 0)
            {
                _triggerToStates.Remove(triggerTarget);
            }
            else
            {
                _triggerToStates[triggerTarget] = trigger;
            }
        }
        else
        {
            string keyName = triggerTarget.GetType().ToString();
            int keyIndex = -1;
            for(int i = 0; i < _triggerToStatesKeys.Count; i++)
            {
                if(_triggerToStatesKeys[i] == keyName)
                {
                    keyIndex = i;
                    break;
                }
            }
            // Padded before any Add or RemoveAt so the three lists stay the same length and their
            // indices line up.
            while(_triggerToStatesToggleValues.Count < _triggerToStatesKeys.Count)
            {
                _triggerToStatesToggleValues.Add(-1);
            }
            if(keyIndex == -1)
            {
                if(stateValue >= 0)
                {
                    _triggerToStatesKeys.Add(keyName);
                    _triggerToStatesValues.Add(stateValue);
                    _triggerToStatesToggleValues.Add(toggleState);
                }
            }
            else
            {
                if(stateValue < 0)
                {
                    _triggerToStatesKeys.RemoveAt(keyIndex);
                    _triggerToStatesValues.RemoveAt(keyIndex);
                    _triggerToStatesToggleValues.RemoveAt(keyIndex);
                }
                else
                {
                    _triggerToStatesValues[keyIndex] = stateValue;
                    _triggerToStatesToggleValues[keyIndex] = toggleState;
                }
            }
        }
    }

    public void RemoveTriggerTarget(TTStateMachineBehaviour triggerTarget)
    {
        if(Application.isPlaying)
        {
            _triggerToStates.Remove(triggerTarget);
        }
        else
        {
            string keyName = triggerTarget.GetType().ToString();
            int keyIndex = -1;
            for(int i = 0; i < _triggerToStatesKeys.Count; i++)
            {
                if(_triggerToStatesKeys[i] == keyName)
                {
                    keyIndex = i;
                    break;
                }
            }
            while(_triggerToStatesToggleValues.Count < _triggerToStatesKeys.Count)
            {
                _triggerToStatesToggleValues.Add(-1);
            }
            if(keyIndex >= 0)
            {
                _triggerToStatesKeys.RemoveAt(keyIndex);
                _triggerToStatesValues.RemoveAt(keyIndex);
                _triggerToStatesToggleValues.RemoveAt(keyIndex);
            }
        }
    }

    public void RemoveAllTriggerTargets()
    {
        _triggerToStatesKeys.Clear();
        _triggerToStatesValues.Clear();
        _triggerToStatesToggleValues.Clear();

        if(_triggerToStates != null)
        {
            _triggerToStates.Clear();
        }
    }

    /// <summary>
    /// Drops saved entries whose type name matches no component on the target. It touches only the
    /// lists and needs _targetObject to be set.
    /// </summary>
    public void CleanupTriggerTargets()
    {
        TTStateMachineBehaviour[] triggerableBehaviours = _targetObject.GetComponents<TTStateMachineBehaviour>();

        while(_triggerToStatesToggleValues.Count < _triggerToStatesKeys.Count)
        {
            _triggerToStatesToggleValues.Add(-1);
        }
        List<int> removeList = new List<int>();
        for(int i = 0; i < _triggerToStatesKeys.Count; i++)
        {
            bool foundKey = false;
            foreach(TTStateMachineBehaviour behave in triggerableBehaviours)
            {
                if(behave.GetType().ToString() == _triggerToStatesKeys[i])
                {
                    foundKey = true;
                    break;
                }
            }

            if(!foundKey)
            {
                removeList.Add(i);
            }
        }

        // Removes from the highest index down so the lower indices stay valid. With removeList [1,
        // 3], index 3 goes first, then 1.
        for(int r = removeList.Count - 1; r >= 0; r--)
        {
            int removeIndex = removeList[r];
            _triggerToStatesKeys.RemoveAt(removeIndex);
            _triggerToStatesValues.RemoveAt(removeIndex);
            _triggerToStatesToggleValues.RemoveAt(removeIndex);
        }
    }

    /// <summary>
    /// Each machine goes to newState, or to toggleState if it is already in newState and a toggle
    /// is set. With newState 2 and toggleState 0, a machine in 2 goes to 0 and one in 0 goes to 2,
    /// so repeated triggers alternate. A null currentState counts as 0.
    /// </summary>
    public void TriggerStateChange()
    {
        if(_triggerToStates != null && _triggerToStates.Count > 0)
        {
            foreach(KeyValuePair<TTStateMachineBehaviour, StateTrigger> triggerTarget in _triggerToStates)
            {
                StateTrigger stateTrigger = triggerTarget.Value;
                TTStateMachineBehaviour stateMachine = triggerTarget.Key;
                if((int)(stateMachine.currentState ?? 0) == stateTrigger.newState && stateTrigger.toggleState >= 0)
                {
                    stateMachine.currentState = stateTrigger.toggleState;
                }
                else
                {
                    stateMachine.currentState = stateTrigger.newState;
                }
            }
        }

        // The action starts only if it has stopped, so triggering during a running action does not
        // restart it.
        if(_runActionOnTrigger != null && _runActionOnTrigger.ActionStopped())
        {
            _runActionOnTrigger.StartAction();
        }
    }

} //MQStateTrigger
