/*
 * Singleton that registers every MQZone under this object by its Zone value in Awake, logging a
 * warning for each enum value with no component, and tracks the zone and floor the player is in.
 * MQZone triggers call PlayerEnteredZone. A change switches off the old zone's reflection probes,
 * derives the floor from the zone name's prefix, and notifies observers of the new zone or of all
 * zones. Static helpers map zones to floors and flip between the two time periods.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MQZoneManager : MonoBehaviour {
	public enum Zone {
		Unknown,
		GF_EntranceHall,
		GF_DiningRoom,
		GF_Kitchen,
		GF_UtilityRoom,
		GF_Hallway,
		GF_StairsLower,
		GF_StairsLanding,
		GF_StairsUpper,
		F1_Hallway,
		F1_LivingRoom,
		F1_StairsLower,
		F1_StairsLanding,
		F1_StairsUpper,
		F2_Hallway,
		F2_ParentsBedroom,
		F2_Bathroom,
		F2_StairsLower,
		F2_StairsLanding,
		F2_StairsUpper,
		F3_Hallway,
		F3_SophiesBedroom,
		F3_Study,
		F3_Darkroom,
		F3_StairsLower,
		F3_StairsLanding,
		F3_StairsUpper,
		F4_Hallway,
		F4_Loft
	}
	
	public enum TimePeriod {
		None,
		ModernDay,
		Past1958
	}

	public enum ZoneFloor {
		Unknown,
		Ground,
		First,
		Second,
		Third,
		Fourth
	}
	
	public enum DoorSize {
		Small,
		Large
	}

	public enum ZoneLoadMode {
		Disabled,
		LoadUnload,
		Cached
	}

	static MQZoneManager _instance;
	/// <summary>
	/// Filled in Awake so other components can query it from their own Start; a later duplicate
	/// zone value replaces the earlier component.
	/// </summary>
	private Dictionary<Zone, MQZone> _zones = new Dictionary<Zone, MQZone>();
	private Zone _currentZone;
	private ZoneFloor _currentFloor;
	public ZoneLoadMode _zoneLoadMode;

	TTEventManager<Zone> _eventManager = new TTEventManager<Zone>();
	static Zone[] _zoneEnumValues;
	
	//	Properties
	public static MQZoneManager instance {
		get {
			if(!_instance) {
				Debug.LogError("MQZoneManagerInstance not found.");
			}
			return _instance;
		}
	}

	public Zone currentZone {
		get {
			return _currentZone;
		}
	}

	public ZoneFloor currentFloor {
		get {
			return _currentFloor;
		}
	}
	
	//	Instance methods
	void Awake() {
		_instance = this;
		RegisterZones();
	}

	// If components depended on the zone manager instance, use Awake(). If components depend on values from the zone manager or they can wait one single game loop, use Start()
	void Start() {
	}

	public static void RegisterObserver(Zone zone, System.Action<Zone> func) {
		instance._eventManager.RegisterObserver(zone, func);
	}
	
	public static void RegisterAllObserver(System.Action<Zone> func) {
		instance._eventManager.RegisterAllObserver(func);
	}
	
	public static void RemoveObserver(Zone zone, System.Action<Zone> func) {
		instance._eventManager.RemoveObserver(zone, func);
	}
	
	public static void RemoveAllObserver(System.Action<Zone> func) {
		instance._eventManager.RemoveAllObserver(func);
	}
	
	public static TimePeriod OtherTimePeriod(TimePeriod timePeriod) {
		// None yields ModernDay, the same as the past period does.
		return TimePeriod.ModernDay == timePeriod ? TimePeriod.Past1958 : TimePeriod.ModernDay;
	}

	// Utility
	public static Zone[] GetZoneEnumValues() {
		// Built once and cached; callers share one array that excludes Unknown.
		if(_zoneEnumValues == null) {
			Zone[] ZoneEnumValues = (Zone[])System.Enum.GetValues(typeof(Zone));
			List<Zone> zones = new List<Zone>(ZoneEnumValues);
			zones.Remove(Zone.Unknown);
			_zoneEnumValues = zones.ToArray();
		}
		return _zoneEnumValues;
	}
	
	public TTSubScene ZoneSubSceneForTimePeriod(Zone zone, TimePeriod timePeriod) {
		MQZone zoneComponent = GetZoneComponent(zone);
		if(zoneComponent != null) {
			return zoneComponent.GetSubScene();
		}
		return null;
	}

	public MQZone GetZoneComponent(Zone zone) {
		MQZone zoneComponent;
		// Returns null for an unregistered zone, unlike GetCurrentZoneComponent and
		// GetZoneAndAdjacentComponents, whose indexers throw.
		_zones.TryGetValue(zone, out zoneComponent);
		return zoneComponent;
	}
	
	public MQZone GetCurrentZoneComponent() {
		return _zones[_currentZone];
	}

	public MQZone[] GetZoneAndAdjacentComponents(Zone zone) {
		MQZone queriedZone = _zones[zone];
		List<MQZone> foundZones = new List<MQZone>();
		foundZones.Add(queriedZone);
		foreach(Zone adjacentZone in queriedZone._adjacentZones) {
			foundZones.Add(_zones[adjacentZone]);
		}
		return foundZones.ToArray();
	}

	public MQZone[] GetAllZoneComponents() {
		List<MQZone> zones = new List<MQZone>(_zones.Values);
		return zones.ToArray();
	}

	public Zone FindZoneForGameObject(GameObject obj) {
		foreach(KeyValuePair<Zone, MQZone> pair in _zones) {
			MQZone zone = pair.Value;
			if(zone.GameObjectInsideZone(obj)) {
				return pair.Key;
			}
		}
		return Zone.Unknown;
	}

	// Events
	public void PlayerEnteredZone(Zone zone) {
		// Re-entering the current zone does nothing, and there is no exit call, so a zone stays
		// current until another is entered.
		if(_currentZone != zone) {
			if(currentZone != Zone.Unknown) {
				GetZoneComponent(_currentZone).EnableReflectionProbes(false);
			}
			_currentZone = zone;
			_currentFloor = ConvertZoneToFloor(zone);
			_eventManager.NotifyObserversOfEvent(_currentZone);
		}
	}

	public static ZoneFloor ConvertZoneToFloor(Zone zone) {
		if(zone == Zone.Unknown) {
			return ZoneFloor.Unknown;
		}
		// Uses the first two characters of the enum name: F4_Loft gives F4, which reaches the last
		// branch and yields Fourth, as would any unmatched prefix.
		string strFloor = zone.ToString().Substring(0, 2);
		if(strFloor.CompareTo("GF") == 0) {
			return ZoneFloor.Ground;
		} else if(strFloor.CompareTo("F1") == 0) {
			return ZoneFloor.First;
		} else if(strFloor.CompareTo("F2") == 0) {
			return ZoneFloor.Second;
		} else if(strFloor.CompareTo("F3") == 0) {
			return ZoneFloor.Third;
		} else {
			return ZoneFloor.Fourth;
		}
	}

	// Private methods
	private void RegisterZones() {
		_zones.Clear();
		Zone[] ZoneEnumValues = (Zone[])System.Enum.GetValues(typeof(Zone));
		List<Zone> zones = new List<Zone>(ZoneEnumValues);
		zones.Remove(Zone.Unknown);

		MQZone[] objectZones = GetComponentsInChildren<MQZone>();
		foreach(var zone in objectZones) {
			// Removing each found zone leaves only the unregistered values in the list for the
			// warnings below.
			_zones[zone._zone] = zone;
			zones.Remove(zone._zone);
		}

		foreach(var zone in zones) {
			Debug.LogWarning("Missing zone: " + zone);
		}
	}
}
