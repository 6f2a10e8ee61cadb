/*
 * Fires the state change each time MQInReach's observer callback runs while _triggerGameObject is
 * the object in reach. The first OnEnable runs before Start, while _inReach is still null, so
 * Start does the first registration. Later OnEnable and OnDisable calls add and remove the
 * callback.
 */
using UnityEngine;

public class MQStateTriggerHover : MQStateTrigger
{
    public GameObject                       _triggerGameObject;

    private MQInReach                       _inReach;

    // Use this for initialization
    protected override void Start ()
    {
        base.Start();

        _inReach = MQInReach.instance;

        if(_inReach != null)
        {
            _inReach.RegisterAllObserver(InReachDelegate, true);
        }
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();

        if(_inReach != null)
        {
            _inReach.RegisterAllObserver(InReachDelegate, true);
        }
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        
        if(_inReach != null)
        {
            _inReach.RemoveAllObserver(InReachDelegate);
        }
    }

    protected void InReachDelegate(InReachState state)
    {
        bool inReach = _inReach.objectInReach == _triggerGameObject;
        if(inReach)
        {
            TriggerStateChange();
        }
    }

} // MQStateTriggerHover
