/*
 * Acts as a singleton that turns zone lights on only around the player. Lights stay on in the
 * current zone, plus adjacent zones when _toggleAdjacent is set, and every other zone's lights go
 * off. Once the house has loaded, it also sets each zone's light switches from the
 * _lightSwitchZones selection. Start needs MQZoneManager.instance to be available already.
 */
using System.Linq;
using UnityEngine;

public class MQLightManager : MonoBehaviour {
	/// <summary>
	/// This is set in Awake. The getter logs an error if it is read before that, and returns null.
	/// </summary>
	private static MQLightManager _instance = null;
	public static MQLightManager instance
	{
		get
		{
			if (_instance == null)
				Debug.LogError("MQLightManager not instantiated.");
			return _instance;
		}
	}

	public bool _toggleAdjacent = true;
	public bool _trackPlayer = true;
	public MQZoneSelection _lightSwitchZones = new MQZoneSelection();
	private MQZoneManager _zoneManager;
	private MQZoneManager.Zone _currentZone;
	

	void Awake()
	{
		_instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		_zoneManager = MQZoneManager.instance;
		_currentZone = _zoneManager.currentZone;
		MQZoneManager.RegisterAllObserver (OnZoneChanged);
		MQGameManager.RegisterObserver (MQGameManager.Event.HouseLoaded, OnGameLoaded);
		UpdateLights ();
	}

	void OnZoneChanged(MQZoneManager.Zone zone)
	{
		_currentZone = zone;

		if (_trackPlayer)
			UpdateLights ();
	}

	void OnGameLoaded(MQGameManager.Event ev)
	{
		UpdateDefaultLightSwitchStates ();
	}

	/// <summary>
	/// Editing the selection in the inspector during play reapplies the switch states, but only
	/// once the game has loaded.
	/// </summary>
	void OnValidate()
	{
		if (Application.isPlaying)
		{
			if (MQGameManager.instance && MQGameManager.instance.HasGameLoaded())
			{
				UpdateDefaultLightSwitchStates ();
			}
		}
	}

	public void EnableAllLightSwitches(bool enable)
	{
		MQZone[] zones = _zoneManager.GetAllZoneComponents ();
		foreach (MQZone zone in zones)
			zone.EnableLightSwitches (enable);
	}

	public void EnableLightSwitchesInZone(MQZoneManager.Zone zone, bool enable)
	{
		MQZone zoneComponent = _zoneManager.GetZoneComponent (zone);
		zoneComponent.EnableLightSwitches (enable);
	}

	public void FlickAllLightSwitches(bool enable)
	{
		MQZone[] zones = _zoneManager.GetAllZoneComponents ();
		foreach (MQZone zone in zones)
			zone.FlickLightSwitches (enable);
	}

	public void FlickLightSwitchesInZone(MQZoneManager.Zone zone, bool enable)
	{
		MQZone zoneComponent = _zoneManager.GetZoneComponent (zone);
		zoneComponent.FlickLightSwitches (enable);
	}



	public void UpdateLights()
	{
		//get all the zones and the active zone
		MQZone[] zones = _zoneManager.GetAllZoneComponents();
		// An Unknown zone leaves this empty, so every zone's lights are disabled.
		MQZone[] activeZones = new MQZone[0]; //deactivate all zones if the intro is happening

		if (_currentZone != MQZoneManager.Zone.Unknown)
		{
			//get the current zone only
			if (_toggleAdjacent)
				activeZones = _zoneManager.GetZoneAndAdjacentComponents (_currentZone);
			else
				activeZones = new MQZone[1]{ _zoneManager.GetZoneComponent(_currentZone) };
		}

		//go through all the zones and trigger the lights
		foreach (MQZone zone in zones)
		{
			// Each zone receives an explicit true or false, so zones that are no longer active are
			// switched off.
			zone.EnableLights (activeZones.Contains (zone));
		}
	}


	private void UpdateDefaultLightSwitchStates()
	{
		//get all the zones and the active zone
		MQZone[] zones = _zoneManager.GetAllZoneComponents();

		//go through all the zones and trigger the light switches
		foreach (MQZone zone in zones)
		{
			// Zones that are selected get flipped, and all others receive false.
			bool flip = _lightSwitchZones.IsZoneSelected (zone._zone);
			zone.FlickLightSwitches (flip);
		}
	}
}
