/*
 * Watches state machines on another object and fires the inherited state change when their states
 * match the saved values. _observeLogic decides whether all of them or any one must match. The
 * saved data is two parallel lists keyed by component type name and state. Start resolves them
 * into a dictionary of components and subscribes OnStateChanged on each one, and every state
 * change re-checks the whole set. As in the base class, the Get, Set and Remove methods edit the
 * lists in the editor and the dictionary in play mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class MQStateTriggerObserver : MQStateTrigger
{
    public GameObject                       _observeObject;
    public MQStateTriggerObserverLogic      _observeLogic = MQStateTriggerObserverLogic.TriggerWhenAllMatch;

    /// <summary>
    /// Null until Start runs. The first OnEnable comes before Start, so OnEnable and OnDisable skip
    /// registration while it is null.
    /// </summary>
    private Dictionary<TTStateMachineBehaviour, StateTrigger>   _observeStates;
    [SerializeField]
    [HideInInspector]
    private List<string>                                        _observeStatesKeys = new List<string>();
    [SerializeField]
    [HideInInspector]
    private List<int>                                           _observeStatesValues = new List<int>();

    // Use this for initialization
    protected override void Start ()
    {
        base.Start ();

        LoadObserverStates();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        
        if(_observeStates != null)
        {
            RegisterStateObservers();
        }
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        
        if(_observeStates != null)
        {
            RemoveStateObservers();
        }
    }

    /// <summary>
    /// Resolves each entry to the first component on the observed object with that type name,
    /// skipping missing components and negative states, and subscribes to each match. Only newState
    /// is used; the toggle field is set to 0. Dictionary.Add throws if two entries resolve to the
    /// same component.
    /// </summary>
    private void LoadObserverStates()
    {
        _observeStates = new Dictionary<TTStateMachineBehaviour, StateTrigger>();
        
        if(_observeObject == null)
        {
            Debug.LogWarning("MQStateTriggerObserver on GameObject \"" + name + "\" has no observe object");
            return;
        }
        
        TTStateMachineBehaviour[] observableBehaviours = _observeObject.GetComponents<TTStateMachineBehaviour>();
        
        // Stops at the shorter of the two lists.
        for(int i = 0; i < _observeStatesKeys.Count && i < _observeStatesValues.Count; i++)
        {
            TTStateMachineBehaviour stateMachine = null;
            foreach(TTStateMachineBehaviour behave in observableBehaviours)
            {
                if(_observeStatesKeys[i] == behave.GetType().ToString())
                {
                    stateMachine = behave;
                    break;
                }
            }
            
            if(stateMachine != null && _observeStatesValues[i] >= 0)
            {
                StateTrigger stateTrigger = new StateTrigger(stateMachine, _observeStatesValues[i], 0);
                _observeStates.Add(stateMachine, stateTrigger);
                stateMachine.RegisterAllObserver(OnStateChanged, true);
            }
        }
    }

    /// <summary>
    /// Play mode returns the live entry or null. In the editor a new StateTrigger is built from the
    /// lists, so changes to it are not saved.
    /// </summary>
    public StateTrigger GetObserveTrigger(TTStateMachineBehaviour observeTrigger)
    {
        if(Application.isPlaying)
        {
            StateTrigger trigger = null;
            if(_observeStates.TryGetValue(observeTrigger, out trigger))
            {
                return trigger;
            }
            
            return null;
        }
        else
        {
            string keyName = observeTrigger.GetType().ToString();
            int keyIndex = -1;
            for(int i = 0; i < _observeStatesKeys.Count; i++)
            {
                if(_observeStatesKeys[i] == keyName)
                {
                    keyIndex = i;
                    break;
                }
            }
            if(keyIndex == -1)
            {
                return null;
            }

            return new StateTrigger(observeTrigger, _observeStatesValues[keyIndex], 0);
        }
    }
    
    /// <summary>
    /// A negative stateValue removes the entry; any other value adds or replaces it. Removal in
    /// play mode does not unsubscribe. Instead, the next callback from that machine finds no entry,
    /// and OnStateChanged unsubscribes it then.
    /// </summary>
    public void SetObserveTrigger(TTStateMachineBehaviour observeTrigger, int stateValue)
    {
        if(Application.isPlaying)
        {
            StateTrigger trigger = new StateTrigger(observeTrigger, stateValue, 0);
            if(stateValue < 0)
            {
                _observeStates.Remove(observeTrigger);
            }
            else
            {
                _observeStates[observeTrigger] = trigger;
                observeTrigger.RegisterAllObserver(OnStateChanged, true);
            }
        }
        else
        {
            string keyName = observeTrigger.GetType().ToString();
            int keyIndex = -1;
            for(int i = 0; i < _observeStatesKeys.Count; i++)
            {
                if(_observeStatesKeys[i] == keyName)
                {
                    keyIndex = i;
                    break;
                }
            }
            // A missing key with a negative value does nothing; a missing key with any other value
            // is appended to both lists.
            if(keyIndex == -1)
            {
                if(stateValue >= 0)
                {
                    _observeStatesKeys.Add(keyName);
                    _observeStatesValues.Add(stateValue);
                }
            }
            else
            {
                if(stateValue < 0)
                {
                    _observeStatesKeys.RemoveAt(keyIndex);
                    _observeStatesValues.RemoveAt(keyIndex);
                }
                else
                {
                    _observeStatesValues[keyIndex] = stateValue;
                }
            }
        }
    }
    
    /// <summary>
    /// In play mode the entry is removed without unsubscribing; OnStateChanged unsubscribes the
    /// machine on its next callback.
    /// </summary>
    public void RemoveObserveTrigger(TTStateMachineBehaviour observeTrigger)
    {
        if(Application.isPlaying)
        {
            _observeStates.Remove(observeTrigger);
        }
        else
        {
            string keyName = observeTrigger.GetType().ToString();
            int keyIndex = -1;
            for(int i = 0; i < _observeStatesKeys.Count; i++)
            {
                if(_observeStatesKeys[i] == keyName)
                {
                    keyIndex = i;
                    break;
                }
            }
            if(keyIndex >= 0)
            {
                _observeStatesKeys.RemoveAt(keyIndex);
                _observeStatesValues.RemoveAt(keyIndex);
            }
        }
    }
    
    public void RemoveAllObserveTriggers()
    {
        _observeStatesKeys.Clear();
        _observeStatesValues.Clear();

        if(_observeStates != null)
        {
            _observeStates.Clear();
        }
    }
    
    /// <summary>
    /// Removes saved entries whose type name matches no component on the observed object, working
    /// from the last index down so the remaining indices stay valid. Needs _observeObject to be
    /// set.
    /// </summary>
    public void CleanupObserveTriggers()
    {
        TTStateMachineBehaviour[] observeBehaviours = _observeObject.GetComponents<TTStateMachineBehaviour>();
        
        List<int> removeList = new List<int>();
        for(int i = 0; i < _observeStatesKeys.Count; i++)
        {
            bool foundKey = false;
            foreach(TTStateMachineBehaviour behave in observeBehaviours)
            {
                if(behave.GetType().ToString() == _observeStatesKeys[i])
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
        
        for(int r = removeList.Count - 1; r >= 0; r--)
        {
            int removeIndex = removeList[r];
            _observeStatesKeys.RemoveAt(removeIndex);
            _observeStatesValues.RemoveAt(removeIndex);
        }
    }

    private void RegisterStateObservers()
    {
        foreach(TTStateMachineBehaviour behaviour in _observeStates.Keys)
        {
            behaviour.RegisterAllObserver(OnStateChanged, true);
        }
    }
    
    private void RemoveStateObservers()
    {
        foreach(TTStateMachineBehaviour behaviour in _observeStates.Keys)
        {
            behaviour.RemoveAllObserver(OnStateChanged);
        }
    }

    /// <summary>
    /// Called on every state change of a subscribed machine. A machine no longer in the dictionary
    /// is unsubscribed here instead of being checked.
    /// </summary>
    private void OnStateChanged(TTStateMachineBehaviour stateMachine)
    {
        StateTrigger trigger = GetObserveTrigger(stateMachine);
        if(trigger != null)
        {
            CheckAndTriggerObserveTriggers();
        }
        else
        {
            stateMachine.RemoveAllObserver(OnStateChanged);
        }
    }

    /// <summary>
    /// All-match starts true and stops with false at the first mismatch. Any-match stops with true
    /// at the first match, and each earlier mismatch sets false, so the result is true only if some
    /// machine matches. With A in its target state and B not, all-match gives false and any-match
    /// gives true in either order.
    /// </summary>
    private void CheckAndTriggerObserveTriggers()
    {
        bool triggerObserveChange = true;
        foreach(KeyValuePair<TTStateMachineBehaviour, StateTrigger> stateTrigger in _observeStates)
        {
            TTStateMachineBehaviour stateMachine = stateTrigger.Key;
            StateTrigger trigger = stateTrigger.Value;
            if(trigger.newState == (int)stateMachine.currentState)
            {
                if(_observeLogic == MQStateTriggerObserverLogic.TriggerWhenAnyMatch)
                {
                    triggerObserveChange = true;
                    break;
                }
            }
            else
            {
                triggerObserveChange = false;
                if(_observeLogic == MQStateTriggerObserverLogic.TriggerWhenAllMatch)
                {
                    break;
                }
            }
        }

        // This fires on every qualifying state change, not only when the result first becomes
        // true.
        if(triggerObserveChange)
        {
            TriggerStateChange();
        }
    }

} // MQStateTriggerObserver
