/*
 * Re-renders a ReflectionProbe shortly after any observed state machine changes. The observed list
 * comes from the inspector. After the house loads, two probes recognised by their GameObject name
 * also add doors, a zone or lights looked up from the inventory. Observers are registered on
 * enable and after load, and removed on disable. The render is scheduled with a delay, and the
 * probe is checked again when it fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class MQRefreshReflectionProbe : MonoBehaviour {
	public List<TTStateMachineBehaviour> _observeStates;

	ReflectionProbe _reflectionProbe;

	// Use this for initialization
	void Start () 
	{
		_reflectionProbe = GetComponent<ReflectionProbe>();
		MQGameManager.RegisterObserver (MQGameManager.Event.HouseLoaded, OnGameLoaded);
	}

	void OnGameLoaded (MQGameManager.Event ev)
	{
		//add the states to observe
		if (name == "Hallway Mirror Reflection Probe")
			AddObserversHallway ();
		else if (name == "Parents Bedroom Reflection Probe")
			AddObserversParentsBedroom ();

		foreach (TTStateMachineBehaviour state in _observeStates)
		{
			if (state != null)
				state.RegisterAllObserver (StateChangeDelegate, true);
		}
	}

	protected void OnEnable()
	{
		//add the states to observe (in case the mirror is turned off and then on
		foreach(TTStateMachineBehaviour state in _observeStates)
		{
			if(state != null)
				state.RegisterAllObserver(StateChangeDelegate, true);
		}
	}

	protected void OnDisable()
	{
		//remove the states to stop observing if the object is being destroyed
		foreach(TTStateMachineBehaviour state in _observeStates)
		{
			if(state != null)
				state.RemoveAllObserver(StateChangeDelegate);
		}
	}

	private void StateChangeDelegate(TTStateMachineBehaviour state)
	{
		MQStateDoor doorState = state as MQStateDoor;
		if (doorState != null)
		{
			// Changes into these three door states are ignored. Only the door's other states
			// trigger a refresh.
			if (doorState.activeState == DoorState.Opening || doorState.activeState == DoorState.Opened || doorState.activeState == DoorState.Interact)
				return;
		}

		//some changes were noticed, refresh the reflection probe
		if (_reflectionProbe != null && _reflectionProbe.enabled && _reflectionProbe.gameObject.activeInHierarchy)
			Invoke ("RefreshReflectionProbe", .33f);
	}

	private void RefreshReflectionProbe()
	{
		//rerender the probe
		if (_reflectionProbe != null && _reflectionProbe.enabled && _reflectionProbe.gameObject.activeInHierarchy)
		{
			Debug.Log ("RefreshReflectionProbe: " + gameObject.name);
			_reflectionProbe.RenderProbe();
		}
	}

	private void AddObserversHallway()
	{
		MQItem livingRoomDoorA = MQInventory.instance.GetItem<MQCommonItems.Doors> (MQCommonItems.Doors.LivingRoomA);
		MQItem livingRoomDoorB = MQInventory.instance.GetItem<MQCommonItems.Doors> (MQCommonItems.Doors.LivingRoomB);
		MQItem livingRoomZone = MQInventory.instance.GetItem<MQCommonItems.Zones> (MQCommonItems.Zones.LivingRoom);

		// GetComponent may return null; the registration loops skip null entries.
		_observeStates.Add (livingRoomDoorA.GetComponent<MQStateDoor>());
		_observeStates.Add (livingRoomDoorB.GetComponent<MQStateDoor>());
		_observeStates.Add (livingRoomZone.GetComponent<MQZone>());
	}

	private void AddObserversParentsBedroom()
	{
		MQItem mainLight = MQInventory.instance.GetItem<MQHouse.ParentsBedroom> (MQHouse.ParentsBedroom.MainLight);
		MQItem bedsideLampA = MQInventory.instance.GetItem<MQHouse.ParentsBedroom> (MQHouse.ParentsBedroom.BedsideLampA);
		MQItem bedsideLampB = MQInventory.instance.GetItem<MQHouse.ParentsBedroom> (MQHouse.ParentsBedroom.BedsideLampB);
				
		_observeStates.Add (mainLight.GetComponent<MQLight>());
		_observeStates.Add (bedsideLampA.GetComponent<MQLight>());
		_observeStates.Add (bedsideLampB.GetComponent<MQLight>());
	}

}
