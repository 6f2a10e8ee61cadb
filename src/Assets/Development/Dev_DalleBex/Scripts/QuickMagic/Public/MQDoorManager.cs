/*
 * Keeps a lookup from Door enum values to the MQStateDoor components under the root object "/House
 * - Doors", rebuilt whenever the game manager raises HouseLoaded. Other code reaches it through
 * the static instance to find doors and switch their MQStateLocked state. Lookups return null
 * until the index has been filled.
 */
using UnityEngine;

using System.Collections.Generic;
using TTSDK;

public class MQDoorManager: MonoBehaviour {

	public enum Door {
		Unknown=0,

		GF_EntranceHall,
		GF_DiningRoom,
		GF_Kitchen,
		GF_UtilityRoom,
		GF_UtilityRoomToKitchen,

		F1_FrontDoor,
		F1_LivingRoomA,
		F1_LivingRoomB,

		F2_ParentsBedroom,
		F2_Bathroom,

		F3_SophiesBedroom,
		F3_Study,
		F3_Darkroom,

		F4_Loft
	}
	
	private static MQDoorManager _instance;

	private Dictionary<Door,MQStateDoor> _doorsIndex=new Dictionary<Door, MQStateDoor>();

	public static MQDoorManager instance {
		get {
			if(!_instance) {
				Debug.LogError("MQDoorManager not instantiated.");
			}
			return _instance; 
		}
	}

	void Awake() {
		// This needs to kick in before anyone else reads it
		_instance=this;
	}


	void Start () {
		MQGameManager.RegisterObserver(MQGameManager.Event.HouseLoaded, OnGameLoaded);
	}


	void OnGameLoaded(MQGameManager.Event ev) {
		DetectDoors();
	}

	/// <summary>
	/// Returns null for any value that no indexed door carries in its _name.
	/// </summary>
	public MQStateDoor GetDoor(Door doorName) {
		MQStateDoor result=null;
		if(_doorsIndex.TryGetValue(doorName, out result)) {
			return result;
		}
		return null;
	}

	/// <summary>
	/// The door must already be indexed, because the result of GetDoor is used without a null
	/// check.
	/// </summary>
	public MQStateDoor UnlockDoor(Door doorName) {

		Debug.Log("UnlockDoor: "+doorName);
		MQStateDoor door=GetDoor(doorName);
		MQStateLocked doorLock=door.GetComponent<MQStateLocked>();
		doorLock.activeState=LockedState.Unlocked;

		return door;
	}

	public MQStateDoor LockDoor(Door doorName, GameObject key = null) {

		Debug.Log("LockDoor: "+doorName);
		MQStateDoor door=GetDoor(doorName);
		MQStateLocked doorLock=door.GetComponent<MQStateLocked>();
		doorLock.activeState=LockedState.Locked;
		
		// If an optional key has been offerred, allow the player to unlock it with this key
		if(key != null) {
			doorLock.SetDoorUnlockableWithKey(key);
		}

		return door;
	}

	void DetectDoors() {
		
		_doorsIndex.Clear();

		GameObject doorGroup = GameObject.Find("/House - Doors");
		MQStateDoor[] doors = doorGroup.GetComponentsInChildren<MQStateDoor>();
		
		for(int i=0; i<doors.Length; i++) {
			// Doors that share a _name make Add throw ArgumentException, which is swallowed, so
			// the first one found in the hierarchy keeps the slot.
			try {
				_doorsIndex.Add(doors[i]._name, doors[i]);
			}
			catch (System.ArgumentException) {
			}
		}
	}
}
