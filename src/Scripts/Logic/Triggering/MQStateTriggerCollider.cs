/*
 * Fires the inherited state change when a chosen collider enters this trigger. When none is set,
 * it falls back to the CharacterController of the object tagged Player, which Start looks up.
 */
using UnityEngine;

public class MQStateTriggerCollider : MQStateTrigger
{
    public Collider                         _triggerCollider;
    
    private CharacterController             _playerController;

    protected Collider _targetCollider
    { 
        get{ return _triggerCollider != null ? _triggerCollider : _playerController; }
    }
    
    // Use this for initialization
    protected override void Start ()
    {
        base.Start ();

        GameObject player = GameObject.FindWithTag ("Player");
        _playerController = player.GetComponent<CharacterController> ();
    }
    
    void OnTriggerEnter (Collider other)
    {
        if( _targetCollider == other )
        {
            TriggerStateChange ();
        }
    }
    
} // MQStateTriggerCollider
