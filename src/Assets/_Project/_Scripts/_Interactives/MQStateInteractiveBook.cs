using UnityEngine;
using System;

/// <summary>
/// The book opens when inspected and can be toggled with Interact while held.
/// </summary>
public class MQStateInteractiveBook : MQUnseenStateBehaviour<InteractiveBookState>
{
	#region Members
	Animator      _anim;
	MQPickupableBehaviour _pickupable;
	MQInspectableBehaviour _inspectable;
	#endregion


	#region MQ overrides
	protected override void OnStart()
	{
		_inspectable = GetComponent<MQInspectableBehaviour>();
		if (_inspectable != null)
			_inspectable.RegisterAllObserver( InspectableDelegate, true );
		_pickupable = GetComponent<MQPickupableBehaviour>();
		if (_pickupable != null)
			_pickupable.RegisterAllObserver( PickupableDelegate, true );
	}
	#endregion

	#region MQ Observer
	protected void InspectableDelegate( InspectionState state )
	{
		if (state == InspectionState.Inspecting)
		{
			this.activeState = InteractiveBookState.Open;
		}
		else if (state == InspectionState.NotInspecting)
		{
			this.activeState = InteractiveBookState.Closed;
		}

	}

	protected void PickupableDelegate( PickUpState state )
	{
		// Interact is bound only while the book is held. Leaving Held for anything but Inspected
		// unbinds it and closes the book.
		if ( state == PickUpState.Held )
		{
			// register the interactive book
			TTInputManager.RegisterPersistant("Interact", Interact, TTInputManager.State.Pressed );
		}
		else if ( state != PickUpState.Inspected ) // inspecting opens the book (InspectableDelegate), keep it open
		{
			// remove interactive book hook-up
			TTInputManager.Remove("Interact", Interact );
			activeState = InteractiveBookState.Closed;
		}
	}

	public bool Interact (TTInputManager.Action action)
	{
		OnInteract();
		// True marks the input as handled.
		return true; // need to return true if activated false if not activated
	}
	
	void OnInteract()
	{
		if ( activeState == InteractiveBookState.Closed ) //if closed make open
		{
			activeState = InteractiveBookState.Open;
		}
		else
		{
			activeState = InteractiveBookState.Closed;
		}
	}
	#region States
	void Closed_EnterState()
	{
		// play the closed animation
		_anim = GetComponent<Animator>();
		_anim.Play("Book Closed");
	}

	void Open_EnterState()
	{
		// play the open animation
		_anim = GetComponent<Animator>();
		_anim.Play("Book Open");
	}
	#endregion
	#endregion
}
