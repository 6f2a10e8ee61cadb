/*
 * Fires the state change when this object is re-parented under _parent; a null _parent matches
 * moving to the scene root.
 */
using UnityEngine;

public class MQStateTriggerParent : MQStateTrigger
{
    public Transform                        _parent;

    // Use this for initialization
    protected override void Start ()
    {
        base.Start();
    }

    void OnTransformParentChanged()
    {
        if(transform.parent == _parent)
        {
            TriggerStateChange();
        }
    }

} // MQStateTriggerParent
