using UnityEngine;

// Mark an object as locked. 
// When unlocked, the hover text can change to "Open" and the receivable behaviour can be removed.

public class MQStateLocked : MQUnseenStateBehaviour<LockedState>
{
	[FMODUnity.EventRef]
	const string _audioEventLocked = "event:/SFX/Player SFX/Hand Foley/Doors (standard)";
	FMOD.Studio.EventInstance _audioInstanceLocked;

	/// <summary>
	/// Automatically remove the receivable behaviour, if it exists, once the object is unlocked.
	/// </summary>
	public bool _autoRemoveRecievable = true;

	/// <summary>
	/// When set, entering Locked or Unlocked sets the hover text to "Locked" or "Open"; objects
	/// without MQHoverableBehaviour are skipped.
	/// </summary>
	public bool _UpdateLockedText;

	override protected void OnStart()
	{
		// Called directly so the hover text and audio instance exist from the start when the
		// object begins Locked.
		if(activeState == LockedState.Locked) 
		{
			Locked_EnterState();
		}
	}

	// Clean up the FMOD audio event instance
	void OnDestroy()
	{
		// Stops and releases the instance so it does not outlive the object.
		DestroyAudio();
	}

	//-------------------------------------------
	// Delegates

	public delegate void LockedDelegate();
	public LockedDelegate lockedDelegate;	// Called whenever the object is checked while locked.


	//-------------------------------------------
	// State functions

	// Stop and release the locked audio.
	void DestroyAudio()
	{
		// Stop the FMOD sound upon destruction
		if (_audioInstanceLocked != null)
		{
			// Stop, then release, then null the field: PlayLockedAudio does nothing afterwards,
			// and the next Locked entry creates a fresh instance.
			_audioInstanceLocked.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			_audioInstanceLocked.release();
			_audioInstanceLocked = null;
		}
	}

	void Locked_EnterState()
	{
		if(_UpdateLockedText)
		{
			MQHoverableBehaviour hoverable = GetComponent<MQHoverableBehaviour>();
			if(hoverable != null) 
			{
				hoverable.UpdateHoverText("Locked");
			}
		}

		// Created once per Locked period and not started here; only PlayLockedAudio starts it.
		if(_audioInstanceLocked == null)
		{
			// Hook the audio up to this object.
			_audioInstanceLocked = FMODUnity.RuntimeManager.CreateInstance(_audioEventLocked);
			_audioInstanceLocked.setParameterValue("State", 0.95f);
			FMOD.ATTRIBUTES_3D _attributes = FMODUnity.RuntimeUtils.To3DAttributes(gameObject);
			// The position is taken once, at creation, and is not refreshed while the instance
			// lives.
			_audioInstanceLocked.set3DAttributes(_attributes);
		}
	}

	void Locked_ExitState()
	{
		DestroyAudio();
	}

	void Unlocked_EnterState()
	{
		// Destroy may only be used in play mode, so outside it the receivable stays in place.
		if(_autoRemoveRecievable && Application.isPlaying)
		{
			MQReceivableBehaviour recievable = GetComponent<MQReceivableBehaviour>();
			if(recievable != null)
			{
				Destroy(recievable);
			}
		}

		if(_UpdateLockedText)
		{
			MQHoverableBehaviour hoverable = GetComponent<MQHoverableBehaviour>();
			if(hoverable != null) 
			{
				hoverable.UpdateHoverText("Open");
			}
		}
	}

	public void PlayLockedAudio()
	{
		FMOD.Studio.PLAYBACK_STATE state;
		// Plays only while an instance exists, which is from Locked entry to Locked exit or
		// destruction.
		if(!_nextStateIsSilent && _audioInstanceLocked != null)
		{
			_audioInstanceLocked.getPlaybackState(out state);
			// Restarts only when not already playing, so repeated checks never cut a sound short.
			if(state != FMOD.Studio.PLAYBACK_STATE.PLAYING)
			{
				_audioInstanceLocked.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
				_audioInstanceLocked.start();
			}
		}
	}


	//-------------------------------------------
	// Public Functions

	/// <summary>
	/// Check whether the object is locked. If it is, the lock is marked as checked and the locked delegate is called.
	/// </summary>
	/// <returns><c>true</c>, if the door is locked, <c>false</c> otherwise.</returns>
	public bool CheckIsLocked()
	{
		// When unlocked this returns false and neither marks the check nor calls the delegate.
		if (activeState == LockedState.Locked) 
		{
			MQStateLockChecked check = GetComponent<MQStateLockChecked>();
			if (check) 
			{
				check.activeState = LockCheckedState.Checked;
			}

			if(lockedDelegate != null) 
			{
				lockedDelegate();
			}

			return true;
		}
		return false;
	}

	//-------------------------------------------
	// Helpers

	/// <summary>
	/// Connect a door to a key, e.g. the player must place the key at the keyhole's location to unlock the door.
	/// </summary>
	/// <param name="key">GameObject holding an MQStateTriggerParent, used to unlock the door.</param>
	public void SetDoorUnlockableWithKey(GameObject key)
	{
		// Needs a child named "Keyhole", and the key must carry an MQStateTriggerParent.
		GameObject _keyhole = gameObject.FindChildWithName("Keyhole");

		// Tell the door it can be unlocked with a key when it is hovered over.
		MQReceivableBehaviour receivable = gameObject.AddComponent<MQReceivableBehaviour>();
		receivable._placementType = PlacementType.PlaceExactly;
		receivable._targetPlacementLocations = new GameObject[1];
		receivable._targetPlacementLocations[0] = _keyhole;
		receivable._usePlaceable = false;

		receivable._setRotationY = true;
		receivable._targetRotation = new Vector3(0f, 270f, 0f);

		receivable._setOffset = true;
		receivable._targetOffset = new Vector3(-0.1f, -0.005f, -0.005f);

		receivable.AddAcceptedObject(key);

		// If we put the key at the keyhole, it will lock to that position...
		MQStateTriggerParent keyTriggerParent = key.GetComponent<MQStateTriggerParent>();
		keyTriggerParent._parent = _keyhole.transform;
		keyTriggerParent._targetObject = gameObject;
		// Placing the key drives this behaviour and then the door to Unlocked; the door gets
		// LockedState.Unlocked cast to int, so MQStateDoor's state numbering must match.
		keyTriggerParent.SetTriggerTarget(this, (int) LockedState.Unlocked, -1);

		// ...and the door behaviour is triggered as well.
		keyTriggerParent.SetTriggerTarget(gameObject.GetComponent<MQStateDoor>(), (int) LockedState.Unlocked, -1);
	}

}
