/*
 * Drives one room of the house as a state machine over time periods. An accepted state change
 * marks the zone as loading and notifies loading observers. The enter-state coroutine then finds
 * the room's sub-scene by a name built from the zone value and loads it if needed. It may play a
 * blended post-process transition, swaps structure materials and object sets to the period, and
 * rescans the lights, switches and probes inside this zone's colliders. When the player's collider
 * enters, the zone reports to MQZoneManager and turns its probes on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

[TTStateMachineLiveEditor(true)]
[MQSBTrackable(true)]
public class MQZone : TTStateMachineBehaviour<MQZoneManager.TimePeriod> {
	public MQZoneManager.Zone _zone;						// The zone this represents
	/// <summary>
	/// Read by MQZoneManager.GetZoneAndAdjacentComponents; every entry needs a registered zone or
	/// that lookup throws.
	/// </summary>
	public MQZoneManager.Zone[] _adjacentZones = new MQZoneManager.Zone[0];
	public Transform _playerSpawn;							// The location to spawn the player if coming from this zone (or no zone)
	public MQFootsteps.FloorSurface _commonSurface = MQFootsteps.FloorSurface.Carpet;	// The most common surface/footstep sound for this zone. Used when the player is in the air or its not possible to determine.
	[Range(0, 1)] public float _audioReverb;

	/// <summary>
	/// Both flags apply to one transition only; LoadSceneForTimePeriod resets them to false and
	/// true after using them.
	/// </summary>
	[MQSBTrackable(true, -1)] public bool _blendNextTransition = false;
	[MQSBTrackable(true, -1)] public bool _autoEndNextTransition = true;

	MQZoneObjectSwap _zoneObjects;
	Light[] _lights = new Light[0];
	MQLightSwitch[] _lightSwitches = new MQLightSwitch[0];
	MQZoneStructureMaterials[] _zoneMaterials = new MQZoneStructureMaterials[0];
	ReflectionProbe[] _reflectionProbes = new ReflectionProbe[0];

	/// <summary>
	/// Cached in OnStart from the player object; trigger events from any other collider are
	/// ignored.
	/// </summary>
	Collider _playerCollider;
	
	private Bounds _worldBounds;
	private MQPhotoPost _blendPostProcess;
    /// <summary>
    /// Cached once found; a failed lookup is not cached and is retried on the next call.
    /// </summary>
    private TTSubScene _subScene;
	/// <summary>
	/// True from the moment a state change is accepted until the load coroutine finishes or finds
	/// no sub-scene.
	/// </summary>
	private bool _loading;
	private SECTR_Sector _sector;
	private List<ParameterInstance> _doorParams = new List<ParameterInstance>();

	TTEventManager<MQZone> _loadingEventManager = new TTEventManager<MQZone>();


	//	Properties
	public Light[] lights {
		get {
			return _lights;
		}
	}
	
	public MQLightSwitch[] lightSwitches {
		get {
			return _lightSwitches;
		}
	}

	public bool isLoading {
		get {
			return _loading;
		}
	}
	
	public SECTR_Sector sector {
		get {
			return _sector;
		}
	}


	//	Methods
	protected override void OnStart() {
		_playerCollider = MQPlayer.instance.gameObject.GetComponent<Collider>();
		_blendPostProcess = MQPlayer.instance.gameObject.GetComponentInChildren<MQPhotoPost>();
		_loading = false;
	}
	
	private void All_OnTriggerEnter(Collider other) {
		if(other == _playerCollider) {
			// The manager switches off the previous zone's probes before this zone turns its own
			// on.
			MQZoneManager.instance.PlayerEnteredZone(_zone);
			EnableReflectionProbes(true);
		}
	}

	public void RegisterLoadingObserver(Action<MQZone> del, bool persistent = true) {
		_loadingEventManager.RegisterAllObserver(del, persistent);
	}

	public void RemoveLoadingObserver(Action<MQZone> del) {
		_loadingEventManager.RemoveAllObserver(del);
	}

	/// <summary>
	/// The sector is set up first, then lights, switches and probes are rescanned from the
	/// currently active object set, and probes end disabled until the player next enters.
	/// </summary>
	private void OnHouseLoadedOrChanged() {
		SetupSector();
		RegisterZoneLights();
		RegisterZoneLightSwitches();
		RegisterZoneReflectionProbes();
		EnableReflectionProbes(false);
	}
	
	public void EnableLights(bool enable) {
		for(int i = 0; i < _lights.Length; ++i) {
			_lights[i].enabled = enable;
		}
	}
	
	public void FlickLightSwitches(bool enable) {
		LightSwitchState state = enable ? LightSwitchState.LightOn : LightSwitchState.LightOff;
		for(int i = 0; i < _lightSwitches.Length; ++i) {
			_lightSwitches[i].activeState = state;
		}
	}
	
	public void EnableLightSwitches(bool enable) {
		for(int i = 0; i < _lightSwitches.Length; ++i) {
			_lightSwitches[i].enabled = enable;
		}
	}

	public void EnableReflectionProbes(bool enable) {
		for(int i = 0; i < _reflectionProbes.Length; ++i) {
			_reflectionProbes[i].enabled = enable;
		}
	}

	/// <summary>
	/// Tests only the object's pivot against each collider's world-space axis-aligned bounds, so a
	/// point in a bounding-box corner outside a rotated collider still counts as inside.
	/// </summary>
	public bool GameObjectInsideZone(GameObject obj) {
		var colliders = GetComponents<Collider>();
		var pos = obj.transform.position;
		foreach(var collider in colliders) {
			if(collider.bounds.Contains(pos)) {
				return true;
			}
		}
		return false;
	}
    
	private string GetSceneName() {
		string name = _zone.ToString();
		// Remove underscores and insert spaces before capitals e.g. "GF_DiningRoom" -> "GF Dining Room"
		name = System.Text.RegularExpressions.Regex.Replace(name, "_", string.Empty);
		// A capital gets a leading space only when the next character is not a capital, so GF
		// stays together: F1_LivingRoom becomes F1LivingRoom, then " F1 Living Room", then "House
		// - F1 Living Room", then "House - 1F Living Room".
		name = System.Text.RegularExpressions.Regex.Replace(name, @"([A-Z])(?![A-Z])", " $1");
		string scene = "House - ";
		scene += name.Trim();
		scene = scene.Replace("F1", "1F");
		scene = scene.Replace("F2", "2F");
		scene = scene.Replace("F3", "3F");
		scene = scene.Replace("F4", "4F");
		return scene;
	}
	
	public TTSubScene GetSubScene() {
		if(_subScene != null) {
			return _subScene;
		}
		string sceneName = GetSceneName();
		string calendarFolder = "House Scenes - 1958";
        // Matches a root-level object named after the scene with an " [S]" suffix inside the fixed
        // calendar folder; the leading slash makes GameObject.Find search from the hierarchy root.
        string path = "/" + calendarFolder + "/" + sceneName + " [S]";
		GameObject obj = GameObject.Find(path);
		if(obj == null) {
			return null;
		}
		_subScene = obj.GetComponent<TTSubScene>();
		return _subScene;
	}

	private Bounds GetWorldBounds() {
		// Zero extents means not yet computed, so the collider bounds are gathered once and then
		// reused.
		if(_worldBounds.extents == Vector3.zero) {
			_worldBounds = transform.GetColliderBounds(false, true);
		}
		return _worldBounds;
	}

	private void RegisterZoneLights() {
		var lightList = new List<Light>();
		// Scans every active object tagged Light, so the result depends on which period's object
		// set is switched on.
		GameObject[] lightObjs = GameObject.FindGameObjectsWithTag("Light");
		foreach(var lightObj in lightObjs) {
			if(lightObj.activeInHierarchy) {
				var light = lightObj.GetComponent<Light>();
				if(light != null && GameObjectInsideZone(lightObj)) {
					lightList.Add(light);
				}
			}
		}
		_lights = lightList.ToArray();
	}

	private void RegisterZoneLightSwitches() {
		var lightSwitchList = new List<MQLightSwitch>();
		var switchObjs = GameObject.FindGameObjectsWithTag("Light Switch");
		foreach(var switchObj in switchObjs) {
			if(switchObj.activeInHierarchy) {
				var lightSwitch = switchObj.GetComponent<MQLightSwitch>();
				if(lightSwitch != null && GameObjectInsideZone(switchObj)) {
					lightSwitchList.Add(lightSwitch);
				}
			}
		}
		_lightSwitches = lightSwitchList.ToArray();
	}

	private void RegisterZoneSwapper() {
		// Runs once: after a swapper or any structure materials are found, later loads reuse them.
		if(_zoneObjects != null || (_zoneMaterials != null && _zoneMaterials.Length > 0)) {
			return;
		}

		// Get swaps
		var rootObject = _subScene.GetRootGameObjects()[0];
		_zoneObjects = rootObject.GetComponent<MQZoneObjectSwap>();
		rootObject = rootObject.FindChildWithName("Structure").gameObject;
		_zoneMaterials = rootObject.GetComponentsInChildren<MQZoneStructureMaterials>();
	}
	
	private void RegisterZoneReflectionProbes() {
		var probeList = new List<ReflectionProbe>();
		var probeObjs = GameObject.FindGameObjectsWithTag("Reflection Probe");
		foreach(var probeObj in probeObjs) {
			if(probeObj.activeInHierarchy) {
				var probe = probeObj.GetComponent<ReflectionProbe>();
				if(probe != null && GameObjectInsideZone(probeObj)) {
					probeList.Add(probe);
				}
			}
		}
		_reflectionProbes = probeList.ToArray();
	}
	
	private void SetupSector() {
		var subScene = GetSubScene();
		if(subScene != null) {
			SetupZoneSectorOnSubScene(subScene);
		}
	}

	private void SetupZoneSectorOnSubScene(TTSubScene subScene) {
		var rootObjs = subScene.GetRootGameObjects();
		if(rootObjs == null) {
			return;
		}
		var rootObj = rootObjs[0];
		_sector = rootObj.GetComponent<SECTR_Sector>();
		// A sector is added only if the root lacks one; its static bounds come from this zone's
		// colliders, with size grown by 0.025 on each axis.
		if(_sector == null) {
			_sector = rootObj.AddComponent<SECTR_Sector>();
			var bounds = GetWorldBounds();
			bounds.Expand(0.025f);
			_sector.OverrideBounds = true;
			_sector.BoundsOverride = bounds;
			_sector.BoundsUpdateMode = SECTR_Member.BoundsUpdateModes.Static;
			_sector.ChildCulling = SECTR_Member.ChildCullModes.Group;
			_sector.NeverJoin = true;
		}
		_sector.ForceUpdate(true);
	}

	// States
	private IEnumerator ModernDay_EnterState() {
		_loading = true;
		yield return StartCoroutine(LoadSceneForTimePeriod(MQZoneManager.TimePeriod.ModernDay));
	}

	private IEnumerator Past1958_EnterState() {
		_loading = true;
		yield return StartCoroutine(LoadSceneForTimePeriod(MQZoneManager.TimePeriod.Past1958));
	}

	// Coroutines
	private IEnumerator LoadSceneForTimePeriod(MQZoneManager.TimePeriod timePeriod) {
		TTSubScene wantSubScene = GetSubScene();
		if(wantSubScene == null) {
			_loading = false;
			_loadingEventManager.NotifyObserversOfEvent(this);
			yield break;
		}
		// Awaits LoadAdditiveChildren and then polls HasLoaded each frame, so the swap below runs
		// only on a fully loaded sub-scene.
		if(!wantSubScene.HasLoaded()) {
			yield return wantSubScene.LoadAdditiveChildren();
			while(!wantSubScene.HasLoaded()) {
				yield return null;
			}
		}
		
		// Finally turn off swappable object
		RegisterZoneSwapper();
		if(_blendNextTransition && _blendPostProcess != null) {
			_blendPostProcess._disableAutomatically = false;
			_blendPostProcess._timePeriod = timePeriod;
			_blendPostProcess.enabled = true;
			// The player is blinded one second before the blend duration ends; with a duration of
			// 3 this waits 2 seconds.
			yield return new WaitForSeconds(_blendPostProcess._duration - 1);
			
			MQPlayer.instance.canSee.activeState = MQPlayerCanSeeState.Blind;
		}
		
		// ModernDay selects the modern materials and object sets; any other period selects the
		// past ones.
		for(int i = 0; i < _zoneMaterials.Length; ++i) {
			_zoneMaterials[i].Swap(timePeriod == MQZoneManager.TimePeriod.ModernDay);
		}

		_zoneObjects.Swap(timePeriod == MQZoneManager.TimePeriod.ModernDay);

		OnHouseLoadedOrChanged();
		
		if(_blendNextTransition && _autoEndNextTransition && _blendPostProcess != null) {
			_blendPostProcess.enabled = false;
		}
		
		_blendNextTransition = false;
		_autoEndNextTransition = true;
		_loading = false;
		_loadingEventManager.NotifyObserversOfEvent(this);
	}

	// State changes
	protected override bool ShouldChangeToState(object newState) {
		// Raising the loading flag as soon as a change is accepted lets waiters such as
		// MQWaitForZone see the zone as loading at once.
		bool change = base.ShouldChangeToState(newState);
		if(change) {
			_loading = true;
			_loadingEventManager.NotifyObserversOfEvent(this);
		}
		return change;
	}
	
	// Door params
	public void RegisterAudioParam(ParameterInstance param) {
		// Duplicates are ignored, so each parameter is set once per update.
		if(_doorParams.Contains(param)) {
			return;
		}
		_doorParams.Add(param);
	}

	public void RemoveAudioParam(ParameterInstance param) {
		if(!_doorParams.Contains(param)) {
			return;
		}
		_doorParams.Remove(param);
	}

	public void UpdateDoorParam(float amount) {
		// While the player is in this zone the parameter is forced to 1, whatever amount is
		// passed.
		if(MQZoneManager.instance.currentZone == _zone) {
			amount = 1;
		}
		for(int i = 0; i < _doorParams.Count; ++i) {
			var param = _doorParams[i];
			// Entries equal to null are removed in place; stepping i back keeps the next entry
			// from being skipped.
			if(param == null) {
				_doorParams.RemoveAt(i);
				--i;
				continue;
			}
			param.setValue(amount);
		}
	}
}
