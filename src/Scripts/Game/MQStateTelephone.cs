/*
 * Drives the telephone's state from its pickup component. Holding the receiver sets the state to
 * PickedUp. Dropping it, once the game has loaded and the phone is not already Inactive, schedules
 * a switch back to Inactive 0.2 seconds later. The pickup observer is registered in OnStart and
 * OnEnabled and removed in OnDisabled.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class MQStateTelephone : MQUnseenStateBehaviour<TelephoneState> {
	public Transform _receiver;
	
	public AudioClip _ringing;
	public AudioClip _noCaller;
	public AudioClip _pickedUp;
	public AudioClip _putDown;
	public AudioClip _personTalking;

	private MQPickupableBehaviour _pickupable;
	
	protected override void OnStart() {
        _pickupable = GetComponent<MQPickupableBehaviour>();
        _pickupable.RegisterAllObserver(PickupableDelegate, true);
	}
	
	protected override void OnEnabled() {
		if(!_pickupable) {
            _pickupable = GetComponent<MQPickupableBehaviour>();
		}
		
        if (_pickupable != null) {
            _pickupable.RegisterAllObserver(PickupableDelegate, true);
        }
	}
	
	protected override void OnDisabled() {
        if (_pickupable != null)
        {
            _pickupable.RemoveAllObserver(PickupableDelegate);
        }
	}

    void PickedUp_EnterState()
    {
    }

	// action while in Ringing state
	void Ringing_EnterState() {
	}

	// end Ringing state
	void Ringing_ExitState() {

	}
    
    protected void PickupableDelegate(PickUpState state)
    {
        Debug.Log("Pickup delegate: " + state.ToString());
        if (state == PickUpState.Held)
        {
            activeState = TelephoneState.PickedUp;
        }

		else if (state == PickUpState.Dropped) 
		{
			if (MQGameManager.instance.HasGameLoaded())
			{
				if(activeState != TelephoneState.Inactive){
					// Invoke finds PutDownReceiver by its name string, so renaming that method
					// silently breaks this delayed reset.
					Invoke("PutDownReceiver", 0.2F);
				}
			}
		} 
    }
	
	private void PutDownReceiver () 
	{
		activeState = TelephoneState.Inactive;
	}
}
