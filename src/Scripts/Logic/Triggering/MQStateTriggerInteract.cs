/*
 * Lets the player fire the state change by pressing Interact while this object is in reach.
 * MQInReach callbacks add or remove the Interact handler with TTInputManager as the object comes
 * into or leaves reach. With _SingleUse, the first use disables both the hover component and this
 * script until ResetSingleUse is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(MQHoverableBehaviour))]
public class MQStateTriggerInteract : MQStateTrigger
{
    public GameObject                       _triggerObject;
    public bool                             _SingleUse = false;

    private MQInReach                       _inReach;
    private MQHoverableBehaviour            _hover;

    // Use this for initialization
    protected override void Start ()
    {
        base.Start();

        _inReach = MQInReach.instance;

        if(_inReach != null)
        {
            _inReach.RegisterAllObserver(InReachDelegate, true);
        }

        _hover = GetComponent<MQHoverableBehaviour>();
    }

    protected void OnEnable()
    {
        base.OnEnable();

        if(_inReach != null)
        {
            _inReach.RegisterAllObserver(InReachDelegate, true);
        }
    }
    protected void OnDisable()
    {
        base.OnDisable();

        if(_inReach != null)
        {
            _inReach.RemoveAllObserver(InReachDelegate);
        }
    }

    protected void InReachDelegate(InReachState state)
    {
        // With no trigger object set, this object itself must be the one in reach.
        if(_triggerObject == null)
        {
            _triggerObject = gameObject;
        }
        bool inReach = _inReach.objectInReach == _triggerObject;
        if(inReach)
        {
            TTInputManager.RegisterPersistant("Interact", Interact, TTInputManager.State.Pressed);
        }
        else
        {
            TTInputManager.Remove("Interact", Interact);
        }
    }

    public bool Interact(TTInputManager.Action action)
    {
        if(!this.enabled)
        {
            return false;
        }

        TriggerStateChange();

        // Hover is disabled before the reach check is re-run. This script is then disabled, so
        // later Interact calls return early.
        if(_SingleUse)
        {
            _hover.enabled = false;
            _inReach.CheckObjectsInReach(true);
            this.enabled = false;
        }

        return false;
    }

    public void ResetSingleUse()
    {
        this.enabled = true;
        _hover.enabled = true;
    }

} // MQStateTriggerInteract
