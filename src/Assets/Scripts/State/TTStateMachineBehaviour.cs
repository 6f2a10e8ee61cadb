using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class TTStateMachineLiveEditorAttribute : Attribute
{
	bool _live;

	public TTStateMachineLiveEditorAttribute(bool live)
	{
		this.live	= live;
	}

	public bool live
	{
		get { return _live; }
		set { _live = value; }
	}
}

/// <summary>
/// T must be an enum; Enum.GetNames and Enum.Parse throw for other types.
/// </summary>
public abstract class TTStateMachineBehaviour<T> : TTStateMachineBehaviour
{
	// Note that we're explicitly serializing the active state for C# <--> animator bridging
	// This object is constantly set to whatever the user wants, so having the object serialized
	// is handy for viewing the playstate of the components!
	[ExposePropertyAttribute]
	public T activeState
	{
		get { return _activeState; }
		// The setter goes through currentState rather than the field, so the change passes through
		// the base class handling; _activeState is written in ChangeToState.
		set { currentState = value; }
	}

	public T lastActiveState
	{
		get { return (T) lastState; }
	}

	[SerializeField]
	[HideInInspector]
	T _activeState;

	TTEventManager<T> _observerManager	= new TTEventManager<T>();

	public void RegisterObserver(T state, Action<T> del, bool persistent = true)
	{
		_observerManager.RegisterObserver(state, del, persistent);
	}

	public void RegisterAllObserver(Action<T> del, bool persistent = true)
	{
		_observerManager.RegisterAllObserver(del, persistent);
	}

	public void RemoveObserver(T state, Action<T> del)
	{
		_observerManager.RemoveObserver(state, del);
	}

	public void RemoveAllObserver(Action<T> del)
	{
		_observerManager.RemoveAllObserver(del);
	}

	// ---------------------------------------------------------------------

	public override string[] GetStateNames()
	{
		// Do not cache the value of GetNames, C# implementation involves allocation and copying
		return Enum.GetNames(typeof(T));
	}

	public override string GetStateNameFromValue(object state)
	{
		return ((T) state).ToString();
	}

	public override object GetStateValueForName(string stateName)
	{
		// IsDefined matches names exactly, including case. Unknown names return null instead of
		// throwing.
		if (Enum.IsDefined(typeof(T), stateName))
		{
			try
			{
				T value	= (T) Enum.Parse(typeof(T), stateName);
				return value;
			}
			catch(Exception)
			{

			}
		}

		return null;
	}

	protected sealed override void Start()
	{
		// Seeds the base state from the serialized value before base.Start, then notifies
		// observers of the initial state.
		state.currentState		= _activeState;
		base.Start();
		OnStateChanged();
	}

	protected sealed override void OnEnable()
	{
		base.OnEnable();
	}

	protected sealed override void OnDisable()
	{
		base.OnDisable();
	}

	protected override bool ShouldChangeToState(object newState)
	{
		T newT			= (T) newState;

		if (currentState != null && EqualityComparer<T>.Default.Equals(newT, (T) currentState) == true)
		{
			// Never change state to the active, current state
			return false;
		}

		return base.ShouldChangeToState(newT);
	}

	protected override void OnStateChanged()
	{
		base.OnStateChanged();

		_observerManager.NotifyObserversOfEvent(activeState);
	}

	protected override void ChangeToState(object newState)
	{
		// The field is set first so activeState already returns the new value during the base
		// call.
		_activeState		= (T) newState;
		base.ChangeToState(_activeState);
	}
}
