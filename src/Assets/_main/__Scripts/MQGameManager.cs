/*
 * Runs game startup and session flow through one scene-wide instance. Start blacks out the screen,
 * pauses, shows the loading screen and runs LoadGame. LoadGame loads the common house sub-scenes,
 * puts every house zone into one time period, loads the demo story scene in Demo mode, places the
 * player and then runs a callback. StartGame reuses that load, or triggers it if none has begun,
 * then StartGameRoutine branches on the mode to load story content and possibly unpause. State
 * changes go out as Event values through the event manager, and progress text goes to
 * loadingObservers; the _loading and _hasLoaded flags keep loading from running twice and block
 * restarts mid-load.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class MQGameManager : MonoBehaviour
{
	/// <summary>
	/// Sent to observers: Loading, HouseLoaded and Loaded in that order from LoadGame, Started at
	/// the end of StartGameRoutine, and Paused or Resumed from every PauseGame call.
	/// </summary>
	public enum Event
	{
		Loading,
		HouseLoaded,
		Loaded,
		Started,
		Paused,
		Resumed
	}

	/// <summary>
	/// Decides what StartGameRoutine does. Sandbox keeps the current spawn, period and clock. Demo
	/// and Game load a named story scene and stay black and paused. Story loads _selectedStoryScene
	/// and unpauses.
	/// </summary>
	public enum Mode
	{
		Demo,
		Sandbox,
		Story,
		Game
	}

    public bool isGamePaused { get { return _gamePaused; } }
    public bool houseLoaded { get { return _houseLoaded; } }
    private bool _gamePaused = false;
    private bool _houseLoaded = false;

	GameObject _player;
	GameObject _playersHead;

	[FMODUnity.EventRef]
    const string _audioEventMusic = "event:/Musical/Main Menu Theme";

	[Header("Player")]
	Vector3 _startingPlayerPosition = new Vector3(-16.61f, 5.4f, -8.15f);
    Vector3 _startingPlayerRotation = new Vector3(14.985f, 79.717f, 0.0f);
    /// <summary>
    /// SetWholeHouseTimePeriod stores each new period here, so repeated SwitchHouse calls alternate
    /// between the two periods.
    /// </summary>
    public MQZoneManager.TimePeriod _initialTimePeriod = MQZoneManager.TimePeriod.ModernDay;

    [Header("Mode")]
	public Mode _gameMode;

	[SerializeField]
	string _startDemoScene;

	[SerializeField]
	string _startGameScene;

	/// <summary>
	/// Used once by StartGameRoutine in Story mode and then set to null, so a later start without a
	/// new selection loads no story scene.
	/// </summary>
	public TTSubScene _selectedStoryScene;
	bool _endDemoOnNextPassOut;
	public bool endDemoOnNextPassOut { get { return _endDemoOnNextPassOut; } set { _endDemoOnNextPassOut = value; } }

	public MQControls controls { get { return _controls; } }
	private MQControls _controls;

	[SerializeField]
	private MQTime _startTime = new MQTime();

	/// <summary>
	/// Non-null only while paused. It also works as a flag, so a second PauseGame(true) doesn't
	/// overwrite the saved state with the already-disabled one.
	/// </summary>
	Dictionary<string, bool> _pauseInputSnapshot;

	[SerializeField]
	private BuildTools.BuildSettings _buildSettings;
	public BuildTools.BuildSettings buildSettings { get {return _buildSettings; } }

	MQUIManager _uiManager;
	public MQUIManager uiManager { get { return _uiManager; } }

	FMOD.Studio.EventInstance _audioInstanceMusic;

	/// <summary>
	/// Every zone SetWholeHouseTimePeriod switches and waits on.
	/// </summary>
	private MQZoneManager.Zone[] _houseScenesZones =
	{
		MQZoneManager.Zone.F1_Hallway,
		MQZoneManager.Zone.F1_LivingRoom,
		MQZoneManager.Zone.F2_Hallway,
		MQZoneManager.Zone.F2_ParentsBedroom,
		MQZoneManager.Zone.F2_Bathroom,
		MQZoneManager.Zone.F3_Hallway,
		MQZoneManager.Zone.F3_SophiesBedroom,
		MQZoneManager.Zone.F3_Study,
		MQZoneManager.Zone.F3_Darkroom,
		MQZoneManager.Zone.F4_Hallway,
		MQZoneManager.Zone.F4_Loft,
		MQZoneManager.Zone.GF_DiningRoom,
		MQZoneManager.Zone.GF_Kitchen,
		MQZoneManager.Zone.GF_UtilityRoom,
		MQZoneManager.Zone.GF_Hallway
	};

	[Header("Events")]
	TTEventManager<MQGameManager.Event> _eventManager = new TTEventManager<MQGameManager.Event>();

	/// <summary>
	/// Set in Awake. The static observer helpers dereference it, so calling them before Awake
	/// throws a NullReferenceException.
	/// </summary>
	static MQGameManager _instance;
	public static MQGameManager instance { get { return _instance; } }

	public static void RegisterObserver(MQGameManager.Event eventType, Action<MQGameManager.Event> func)
	{
		instance._eventManager.RegisterObserver(eventType, func);
	}

	public static void RegisterAllObserver(Action<MQGameManager.Event> func)
	{
		instance._eventManager.RegisterAllObserver(func);
	}

	public static void RemoveObserver(MQGameManager.Event eventType, Action<MQGameManager.Event> func)
	{
		instance._eventManager.RemoveObserver(eventType, func);
	}

	public static void RemoveAllObserver(Action<MQGameManager.Event> func)
	{
		instance._eventManager.RemoveAllObserver(func);
	}

    /// <summary>
    /// Callers can yield on the returned coroutine to wait until the game is unpaused, plus one end
    /// of frame.
    /// </summary>
    public static Coroutine MaintainCoroutines()
    {
        return instance.StartCoroutine(instance.PauseRoutine());
    }

    /// <summary>
    /// Order matters: input is restored before timeScale changes, and observers are told last, so
    /// they see isGamePaused already updated.
    /// </summary>
    public void PauseGame(bool pause)
    {
        Debug.Log("PauseGame: " + pause);
        _gamePaused = pause;

        if (_gamePaused)
        {
            if (_pauseInputSnapshot == null)
            {
                _pauseInputSnapshot = TTInputManager.instance.SnapshotActionsState();
                TTInputManager.instance.EnableAllActions(false);
            }

            // Collects garbage while paused, where a hitch isn't visible.
            System.GC.Collect();
        }
        else
        {
            if (_pauseInputSnapshot != null)
            {
                TTInputManager.instance.RestoreActionsState(_pauseInputSnapshot);
                _pauseInputSnapshot = null;
            }
        }

        // A scale of 0 freezes scaled time and FixedUpdate-driven systems such as MQGlobalTime's
        // clock.
        Time.timeScale = _gamePaused ? 0 : 1;
        _eventManager.NotifyObserversOfEvent (_gamePaused ? Event.Paused : Event.Resumed);
    }

    public void QuitGame()
    {
		gameObject.AddComponent<TTApplicationQuit>();
        Debug.Log("Quit Game");
        Application.Quit();
    }

    /// <summary>
    /// Passing false pauses the game and hides the menus; true resumes and shows them.
    /// </summary>
    public void EnableEntireGUI(bool enable)
    {
        PauseGame (!enable);
        _uiManager.HideMenuGUI (!enable);
    }

    public void SwitchHouse()
    {
        MQZoneManager.TimePeriod otherTimePeriod = MQZoneManager.OtherTimePeriod(_initialTimePeriod);
        StartCoroutine(SetWholeHouseTimePeriod(otherTimePeriod));
    }

    public bool HasGameLoaded()
    {
        return _hasLoaded;
    }

	/// <summary>
	/// Sets every zone's state first so all zones can load at once, then waits for them.
	/// </summary>
	IEnumerator SetWholeHouseTimePeriod(MQZoneManager.TimePeriod timePeriod)
	{
		NotifyLoading("Loading House");
		_initialTimePeriod = timePeriod;

		List<MQZone> allZones = new List<MQZone> ();

		foreach (MQZoneManager.Zone zone in _houseScenesZones)
		{
			MQZone zoneObj = MQZoneManager.instance.GetZoneComponent (zone);
			allZones.Add (zoneObj);
			zoneObj.activeState = timePeriod;
		}

		// The --i cancels the loop's ++i, so the loop stays on one zone until it stops loading.
		// For example, if zone 3 loads for two frames, the loop yields twice at i = 3 and then
		// moves on. Zones already done pass straight through.
		for (int i = 0; i < allZones.Count; ++i)
		{
			if (allZones [i].isLoading)
			{
				NotifyLoading ("Loading " + allZones [i]._zone.ToString ());
				yield return null;
				--i;
			}
		}

		NotifyLoading("House Loaded");
	}

    /// <summary>
    /// Objects are found by hierarchy path; _player is later needed for the music position and by
    /// InitGameState.
    /// </summary>
    void Awake()
	{
		_instance = this;
		_controls = MQControls.CreateAndRegisterControls ();
		_player = GameObject.Find ("Game Scene/Player");
		_playersHead = GameObject.Find ("Game Scene/Player/Head");
	}

	void OnDestroy()
	{
		if (_audioInstanceMusic != null)
		{
			_audioInstanceMusic.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
			_audioInstanceMusic.release ();
			_audioInstanceMusic = null;
		}
	}

	bool _loading = false;
	bool _hasLoaded = false;

	/// <summary>
	/// Pausing here sets timeScale to 0, but LoadGame only yields null, sub-scene loads and
	/// end-of-frame waits, and those frame-based yields keep running.
	/// </summary>
	void Start()
    {
		System.GC.Collect ();
		_uiManager = transform.parent.GetComponentInChildren<MQUIManager> ();
		TTInputManager.RegisterPersistant("DemoRestart", OnDemoRestartPressed, TTInputManager.State.Pressed);

		MQFadeToBlack.instance.SetToBlack ();
		PauseGame (true);

		Action initFunc = delegate
		{
			// Runs only after LoadGame finishes, so the main menu replaces the loading screen.
			_uiManager.DisplayMenu("MainMenu"); //Loads Main menu at last.
		};

		_uiManager.DisplayMenu("LoadingScreen");
		StartCoroutine(LoadGame(initFunc));
    }

	public void StartMenuMusic(bool forceReplay = false)
	{
		// An existing instance restarts only when forceReplay is set, and its State parameter goes
		// back to 0 first.
		if (_audioInstanceMusic != null)
		{
			if (forceReplay)
			{
				_audioInstanceMusic.setParameterValue("State", 0);
				_audioInstanceMusic.start ();
			}
		}
		else
		{
			_audioInstanceMusic = FMODUnity.RuntimeManager.CreateInstance(_audioEventMusic);
			FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(_player.transform.position);
			_audioInstanceMusic.set3DAttributes (attributes);
			_audioInstanceMusic.start ();
			// release lets FMOD free the instance once it stops playing; the handle is kept for
			// later calls.
			_audioInstanceMusic.release ();
		}
	}

	public void RampAudio()
	{
		if (_audioInstanceMusic != null)
		{
			// Sets State to 1; StartMenuMusic's replay path sets it back to 0.
			_audioInstanceMusic.setParameterValue("State", 1); //for parameter based audio control
		}
	}

	/// <summary>
	/// Only records the spawn point. The player moves at the next InitGameState, and a zone without
	/// a spawn keeps the previous values.
	/// </summary>
	public void OnZoneSelected(MQZoneManager.Zone zone)
	{
		Debug.Log("OnZoneSelected: " + zone);
		MQZone zoneObj =  MQZoneManager.instance.GetZoneComponent (zone);
		if (zoneObj._playerSpawn != null)
		{
			_startingPlayerPosition = zoneObj._playerSpawn.position;
			_startingPlayerRotation = zoneObj._playerSpawn.localEulerAngles;
		}
		else
		{
			Debug.LogWarning ("No Player spawn found for Zone " + zone);
		}
	}

	public void StartGame()
    {
		Action initFunc = delegate
		{
			StartCoroutine(StartGameRoutine());
		};

		// Only starts a load if none has begun. The else branch runs the routine at once, both
		// when loading has finished and when it is still in progress.
		if (!_loading && !_hasLoaded)
		{
			StartCoroutine(LoadGame(initFunc));
		}
		else
		{
			initFunc();
		}
    }

	IEnumerator StartGameRoutine()
	{
		MQFadeToBlack.instance.SetToBlack ();

		// Non-Sandbox modes reset the spawn to F1_Hallway, the period field to ModernDay and the
		// clock to _startTime; the zones' states aren't reloaded here.
		if (_gameMode != Mode.Sandbox)
		{
			OnZoneSelected (MQZoneManager.Zone.F1_Hallway);
			_initialTimePeriod = MQZoneManager.TimePeriod.ModernDay;
			MQGlobalTime.instance.SetTime (_startTime);
		}

		if(_gameMode == Mode.Demo)
		{
			TTSubScene demoScene = LoadStoryScene(_startDemoScene);

			NotifyLoading("Loading Demo Scene");

			if (!demoScene.HasLoaded ())
			{
				_uiManager.DisplayMenu("LoadingScreen");
			}

			// LoadStoryScene only starts the load, so this polls once per frame until the scene
			// reports loaded.
			while(!demoScene.HasLoaded())
			{
				yield return null;
			}
		}
		else if(_gameMode == Mode.Game)
		{
			TTSubScene gameScene = LoadStoryScene(_startGameScene);

			if (!gameScene.HasLoaded ())
			{
				_uiManager.DisplayMenu("LoadingScreen");
			}

			while(!gameScene.HasLoaded())
			{
				yield return null;
			}
		}
		else if(_gameMode == Mode.Story)
		{
			if (_selectedStoryScene != null)
			{
				_uiManager.DisplayMenu ("LoadingScreen");
				NotifyLoading ("Loading Story Scene");

				// Waits here for the whole additive load before reading the scene's MQStoryScene
				// settings.
				yield return _selectedStoryScene.LoadAdditiveChildren (true);

				//if it is sub scene with started frame, then start it after loading
				MQStoryScene storySceneInfo = _selectedStoryScene.gameObject.GetComponent<MQStoryScene> ();
				// The scene may override the spawn. With auto-start, the first MQSBFrameController
				// found under the root objects advances one frame.
				if (storySceneInfo != null)
				{
					if (storySceneInfo._playerSpawn != MQZoneManager.Zone.Unknown)
					{
						OnZoneSelected (storySceneInfo._playerSpawn);
					}

					if (storySceneInfo._autoStartStory)
					{
						GameObject[] sceneGameObjects = _selectedStoryScene.GetRootGameObjects ();
						if (sceneGameObjects != null)
						{
							for (int i = 0; i < sceneGameObjects.Length; ++i)
							{
								MQSBFrameController storyBuilder = sceneGameObjects [i].GetComponentInChildren<MQSBFrameController> ();
								if (storyBuilder != null)
								{
									storyBuilder.NextFrame ();
									break;
								}
							}
						}
					}
				}

				_selectedStoryScene = null;
			}
		}

		// Runs after any spawn override above, so the player lands at the story scene's spawn.
		InitGameState ();

		if (_gameMode == Mode.Demo || _gameMode == Mode.Game)
		{
			MQFadeToBlack.instance.SetToBlack ();
		}
		else
		{
			MQFadeToBlack.instance.SetToClear ();
		}

		MQPocketObject.instance.PickUp ();

		//the game started or demo scene is started. close the menu
		_uiManager.DisplayMenu(null);

		// Demo and Game leave the game paused and mouse look external, and stay black.
		if (_gameMode != Mode.Demo && _gameMode != Mode.Game)
		{
			PauseGame (false);
			TTMouseLook.instance.controlledExternally = false;
		}

		_eventManager.NotifyObserversOfEvent (Event.Started);
	}

    IEnumerator LoadGame(Action finishCallback)
    {

		_loading = true;
        // Waits one frame before showing the loading screen and sending Loading.
        yield return null;
        _uiManager.DisplayMenu("LoadingScreen");
		_eventManager.NotifyObserversOfEvent (Event.Loading);

		MQZoneManager.instance._zoneLoadMode = MQZoneManager.ZoneLoadMode.Cached; 

        MQDayNightLight.instance.UpdateLighting(_startTime);

        // Common scenes load first, then the zones' periods are set, then queued inventory
        // registrations are processed.
        yield return StartCoroutine(LoadCommonHouseScenes());

		yield return StartCoroutine(SetWholeHouseTimePeriod(_initialTimePeriod));
		MQInventory.instance.ProcessRegisterQueue();

		_houseLoaded = true;
		_eventManager.NotifyObserversOfEvent (Event.HouseLoaded);

		// Only Demo mode preloads its scene here; StartGameRoutine finds it already loaded and
		// doesn't wait.
		if(_gameMode == Mode.Demo)
		{
			TTSubScene demoScene = LoadStoryScene(_startDemoScene);
			NotifyLoading("Loading Demo Scene");

			while (!demoScene.HasLoaded ())
			{
				yield return null;
			}
		}

		Shader.WarmupAllShaders ();

		NotifyLoading("Initialising game state");
		InitGameState ();

		_loading = false;
		_hasLoaded = true;
		_eventManager.NotifyObserversOfEvent (Event.Loaded);
		// Loaded observers get a rendered frame before the callback, such as showing the main
		// menu, runs.
		yield return new WaitForEndOfFrame ();

		if (finishCallback != null)
		{
			finishCallback ();
		}
	}

	/// <summary>
	/// Builds the path "Story Scenes/&lt;name&gt; [S]", so "Intro" is looked up as "Story
	/// Scenes/Intro [S]". Returns null and logs an error if the object or its TTSubScene is
	/// missing.
	/// </summary>
	public TTSubScene GetStoryScene(string sceneName)
	{
		string rootSceneName = "Story Scenes/";
		string sceneNameWithExt = rootSceneName + sceneName + " [S]";

		GameObject sceneObject = GameObject.Find(sceneNameWithExt);
		if (sceneObject == null)
		{
			Debug.LogError("Story Scene \"" + sceneNameWithExt + "\" not found!");
			return null;
		}

		TTSubScene sceneScript = sceneObject.GetComponent<TTSubScene> ();
		if (sceneScript == null)
		{
			Debug.LogError("Story Scene \"" + sceneNameWithExt + "\" does not have a SubScene component!");
			return null;
		}

		return sceneScript;
	}

	/// <summary>
	/// Starts the additive load without waiting for it; callers poll HasLoaded on the returned
	/// scene.
	/// </summary>
	public TTSubScene LoadStoryScene(string sceneName)
	{
		TTSubScene sceneScript = GetStoryScene (sceneName);

		if (sceneScript && !sceneScript.HasLoaded ())
		{
			//	This could possibly load any scene, not just demo scenes
			Debug.Log ("Loading " + sceneScript.name);
			StartCoroutine(sceneScript.LoadAdditiveChildren(true));
		}
		return sceneScript;
	}

	IEnumerator LoadCommonHouseScenes()
	{
		GameObject commonRoot = GameObject.Find("/House - Common");
		GameObject charScene = commonRoot.FindChildWithName("Character Test [S]");
		// Outside Sandbox the character test object is deactivated before sub-scenes are
		// collected. GetComponentsInChildren skips inactive objects by default, so any TTSubScene
		// on it or under it isn't loaded.
		if (charScene && _gameMode != Mode.Sandbox)
		{
			charScene.SetActive(false);
		}

		TTSubScene[] subScenes = commonRoot.GetComponentsInChildren<TTSubScene>();
		for (int i = 0; i < subScenes.Length; ++i)
		{
			TTSubScene subScene = subScenes[i];
			NotifyLoading("Loading " + subScene.GetSceneName());
			if (!subScene.HasLoaded ())
			{
				// Sub-scenes load one after another, and already-loaded ones are skipped.
				yield return subScenes[i].LoadAdditiveChildren(true);
			}
		}
	}

	/// <summary>
	/// Reloads build index 0 unless a load is in progress, and always reports the input as handled.
	/// </summary>
	bool OnDemoRestartPressed(TTInputManager.Action action)
	{
		if (!_loading)
		{
			SceneManager.LoadScene(0);
		}
		return true;
	}

	void InitGameState()
	{
		_player.transform.position = _startingPlayerPosition;
		_playersHead.transform.localEulerAngles = _startingPlayerRotation;
	}

	IEnumerator PauseRoutine()
    {
        while(isGamePaused)
            yield return new WaitForFixedUpdate();
        yield return new WaitForEndOfFrame();
    }

	/// <summary>
	/// Receives the text passed to NotifyLoading, for example "Loading House" or "Loading
	/// &lt;zone&gt;".
	/// </summary>
	public delegate void LoadingEventCallback(string loadingDescription);
	public LoadingEventCallback loadingObservers { get { return _loadingObservers; } set { _loadingObservers = value; } }
	
	private LoadingEventCallback _loadingObservers;

	void NotifyLoading(string description)
	{
		Debug.Log(description);

		if (_loadingObservers != null)
		{
			_loadingObservers (description);
		}
	}

	/// <summary>
	/// When the player passes out, either ends the demo after a 2-second wait or resets the house
	/// and starts the MovingIn story scene.
	/// </summary>
	public IEnumerator LoadBeforePlayerAwakes()
	{
		MQLucyManager.instance.gameObject.SetActive (false);
		if (_endDemoOnNextPassOut)
		{
			yield return new WaitForSeconds(2.0f);
			_uiManager.DisplayMenu ("DemoEndScreen");
		}
		else
		{
			// The whole house goes back to ModernDay and is waited on; the darkroom is then
			// switched to Past1958 on its own, and this routine doesn't wait for it.
			yield return StartCoroutine (SetWholeHouseTimePeriod (MQZoneManager.TimePeriod.ModernDay));

			MQZone darkRoomZone = MQZoneManager.instance.GetZoneComponent (MQZoneManager.Zone.F3_Darkroom);
			darkRoomZone.activeState = MQZoneManager.TimePeriod.Past1958;

			//wait for queued load to unload story scenes from editor
			yield return null;

			//unload anything left in story scenes
			GameObject storyScenesRoot = GameObject.Find ("/Story Scenes");
			foreach (TTSubScene storyScene in storyScenesRoot.GetComponentsInChildren<TTSubScene>())
			{
				if (storyScene.HasLoaded ())
				{
					storyScene.Unload ();
				}
			}
			yield return null;

			Debug.Log ("Loading MovingInScene....");
			TTSubScene nextScene = GameObject.Find ("/Story Scenes/MovingIn [S]").GetComponent<TTSubScene>();
			yield return nextScene.LoadAdditiveChildren (true);
			Debug.Log ("MovingInScene loaded");

			//remove the blurried memory scene effect
			GameObject eyes = GameObject.FindWithTag ("MainCamera");
			// Turns off every faint and colour-curve component on the main camera, not just the
			// first one.
			MQFaintEffect[] faints = eyes.GetComponents<MQFaintEffect>();
			foreach (MQFaintEffect faint in faints)
			{
				faint.enabled = false;
			}

			ColorCorrectionCurves[] colors = eyes.GetComponents<ColorCorrectionCurves>();
			foreach (ColorCorrectionCurves color in colors)
			{
				color.enabled = false;
			}

			// After the one-second wait, only the first frame controller found is advanced,
			// matching StartGameRoutine's auto-start.
			yield return new WaitForSeconds(1.0f);

			//start first frame
			GameObject[] sceneGameObjects = nextScene.GetRootGameObjects ();
			if (sceneGameObjects != null)
			{
				for (int i = 0; i < sceneGameObjects.Length; ++i)
				{
					MQSBFrameController storyBuilder = sceneGameObjects [i].GetComponentInChildren<MQSBFrameController> ();
					if (storyBuilder != null)
					{
						storyBuilder.NextFrame ();
						break;
					}
				}
			}
		}
	}
}
