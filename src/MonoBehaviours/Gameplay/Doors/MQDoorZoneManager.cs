/*
 * Keeps a singleton registry of the MQDoorZone components found under this object, keyed by
 * DoorZone, and tracks which one the player is in. The registry is filled in Start, so lookups
 * made before then see an empty table. Callers report movement through PlayerEnteredZone and
 * PlayerExitedZone. A real change of the current zone is sent through the event manager to
 * observers of that zone or of all zones, with None sent when the player leaves the current zone.
 */
using System.Collections.Generic;
using UnityEngine;

public class MQDoorZoneManager : MonoBehaviour {
	public enum DoorZone {
		None,
		GF_X_Inside,
		GF_X_Outside,
		GF_XX_Inside,
		GF_XX_Outside,
		GF_DiningRoom_Inside,
		GF_DiningRoom_Outside,
		GF_Kitchen_Inside,
		GF_Kitchen_Outside,
		F1_LivingRoom_Inside,
		F1_LivingRoom_Outside,
		F2_ParentsBedroom_Inside,
		F2_ParentsBedroom_Outside,
		F2_Bathroom_Inside,
		F2_Bathroom_Outisde,
		F3_SophieBedroom_Inside,
		F3_SophieBedroom_Outside,
		F3_Study_Inside,
		F3_Study_Outside,
		F3_Darkroom_Inside,
		F3_Darkroom_Outside,
		F4_Loft_Inside,
		F4_Loft_Outside
	}

	static MQDoorZoneManager _instance;
	/// <summary>
	/// Filled by RegisterZones; a later child with the same zone value replaces an earlier one.
	/// </summary>
	private Dictionary<DoorZone, MQDoorZone> _zones = new Dictionary<DoorZone, MQDoorZone>();
	/// <summary>
	/// Holds None, the enum default, until the first entry is reported.
	/// </summary>
	private DoorZone _currentZone;

	TTEventManager<DoorZone> _eventManager = new TTEventManager<DoorZone>();
	static DoorZone[] _zoneEnumValues;


	//	Properties
	public static MQDoorZoneManager instance {
		get {
			// Logs but still returns the missing reference.
			if (!_instance) {
				Debug.LogError("MQDoorZoneManagerInstance not found.");
			}
			return _instance;
		}
	}

	public DoorZone currentZone {
		get {
			return _currentZone;
		}
	}


	//	Instance methods
	void Awake() {
		_instance = this;
	}
	
	void Start() {
		RegisterZones();
	}

	public static void RegisterObserver(DoorZone zone, System.Action<DoorZone> func) {
		instance._eventManager.RegisterObserver(zone, func);
	}

	public static void RegisterAllObserver(System.Action<DoorZone> func) {
		instance._eventManager.RegisterAllObserver(func);
	}

	public static void RemoveObserver(DoorZone zone, System.Action<DoorZone> func) {
		instance._eventManager.RemoveObserver(zone, func);
	}

	public static void RemoveAllObserver(System.Action<DoorZone> func) {
		instance._eventManager.RemoveAllObserver(func);
	}

	// Utility
	public static DoorZone[] GetZoneEnumValues() {
		// Built once and cached; every caller shares the same array, which excludes None.
		if(_zoneEnumValues == null) {
			DoorZone[] DoorZoneEnumValues = (DoorZone[])System.Enum.GetValues(typeof(DoorZone));
			List<DoorZone> doorZones = new List<DoorZone>(DoorZoneEnumValues);
			doorZones.Remove(DoorZone.None);
			_zoneEnumValues = doorZones.ToArray();
		}
		return _zoneEnumValues;
	}
	
	public MQDoorZone GetZoneComponent(DoorZone zone) {
		// The indexer throws KeyNotFoundException for a zone with no registered component.
		return _zones[zone];
	}
	
	public MQDoorZone[] GetZoneAndAdjacentComponents(DoorZone zone) {
		MQDoorZone queriedZone = _zones[zone];
		List<MQDoorZone> foundZones = new List<MQDoorZone>();
		foundZones.Add(queriedZone);
		foreach(DoorZone adjacentZone in queriedZone._adjacentZones) {
			foundZones.Add(_zones[adjacentZone]);
		}
		return foundZones.ToArray();
	}
	
	public MQDoorZone[] GetAllZoneComponents() {
		List<MQDoorZone> zones = new List<MQDoorZone>(_zones.Values);
		return zones.ToArray();
	}
	
	public DoorZone FindZoneForGameObject(GameObject obj) {
		// When the object's position lies in several zones, dictionary order decides which one is
		// returned; None when it lies in none.
		foreach(KeyValuePair<DoorZone, MQDoorZone> pair in _zones) {
			MQDoorZone zone = pair.Value;
			if(zone.GameObjectInsideZone(obj)) {
				return pair.Key;
			}
		}
		return DoorZone.None;
	}

	// Events
	public void PlayerEnteredZone(DoorZone zone) {
		if(_currentZone != zone) {
			_currentZone = zone;
			_eventManager.NotifyObserversOfEvent(_currentZone);
		}
	}
	
	public void PlayerExitedZone(DoorZone zone) {
		// An exit from a zone that is no longer current, for example after already entering its
		// neighbour, changes nothing and sends no event.
		if(_currentZone == zone) {
			_currentZone = DoorZone.None;
			_eventManager.NotifyObserversOfEvent(_currentZone);
		}
	}

	// Private methods
	private void RegisterZones() {
		_zones.Clear();
		DoorZone[] DoorZoneEnumValues = (DoorZone[])System.Enum.GetValues(typeof(DoorZone));
		List<DoorZone> doorZones = new List<DoorZone>(DoorZoneEnumValues);
		doorZones.Remove(DoorZone.None);
		doorZones.Remove(DoorZone.GF_X_Inside);
		doorZones.Remove(DoorZone.GF_X_Outside);
		doorZones.Remove(DoorZone.GF_XX_Inside);
		doorZones.Remove(DoorZone.GF_XX_Outside);

		MQDoorZone[] zones = GetComponentsInChildren<MQDoorZone>();
		foreach(var zone in zones) {
			_zones[zone._zone] = zone;
			doorZones.Remove(zone._zone);
		}
	}
}
