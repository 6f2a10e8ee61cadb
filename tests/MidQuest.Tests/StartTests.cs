/*
 * Boots the whole game as the play setup runs it and drives it with simulated keys. It checks the
 * boot sequence and its events, the demo's menu chain, starting a story at the hallway spawn,
 * walking and using the torch and crouch, pausing, quitting and rebooting, switching the house's
 * time period, and reporting unknown names. `Boot` and `Play` bring the game to the main menu or
 * into play; `Key` presses a key and asserts which menu is then current. Each test reads state
 * through the static instances `MQGameManager.instance`, `MQPlayer.instance`,
 * `MQPocketObject.instance` and `MQZoneManager.instance`.
 */
using System.Linq;
using MidQuest.Play;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace MidQuest.Tests
{
	// The program's own jobs, from the start as play/ runs it.
	public class StartTests : World
	{
		/// <summary>
		/// The current menu id, which is null while no menu is shown.
		/// </summary>
		static string Menu { get { return MQGameManager.instance.uiManager.currentMenuID; } }

		/// <summary>
		/// One press followed by a check, so each step of a menu chain fails at the key that went
		/// wrong.
		/// </summary>
		static void Key(KeyCode key, string expectedMenu)
		{
			Press(key);
			Assert.Equal(expectedMenu, Menu);
		}

		[Fact]
		public void BootShowsTheLoadingStepsLoadsTheHouseAndOpensTheMainMenu()
		{
			GameScene.Register(MQGameManager.Mode.Demo);
			// Scene 0 is loaded with demo mode registered, and the listener is attached one frame
			// later; it still hears the whole event sequence checked below.
			SceneManager.LoadScene(0);
			Frames(1);
			Listener listener = Make("Listener").AddComponent<Listener>();
			MQGameManager.RegisterAllObserver(listener.Hear<MQGameManager.Event>);
			// The label is captured before running, and its last text is checked once the main
			// menu opens.
			Text loading = GameObject.Find("Loading Screen/loadingLabel").GetComponent<Text>();
			RunUntil(() => Menu == "MainMenu");

			Assert.Equal("Initialising game state...", loading.text);
			// Boot pauses, loads, loads the house, reports loaded and ends paused again, in
			// exactly this order.
			Assert.Equal(new object[] { MQGameManager.Event.Paused, MQGameManager.Event.Loading, MQGameManager.Event.HouseLoaded, MQGameManager.Event.Loaded, MQGameManager.Event.Paused }, listener.heard);
			// After boot exactly 15 zones are in the modern-day period.
			Assert.Equal(15, Object.FindObjectsOfType<MQZone>().Count(z => z.activeState == MQZoneManager.TimePeriod.ModernDay));
			// The version label is read one frame after the menu opens.
			Frames(1);
			Assert.Equal("Version demo " + GameScene.VersionNumber, GameObject.Find("Main Menu/versionLabel").GetComponent<Text>().text);
			Assert.Equal("Start game", GameObject.Find("Main Menu/newGameButton").GetComponent<Text>().text);
		}

		[Fact]
		public void TheDemoStartsThroughItsMenusAndTheIntro()
		{
			MQGameManager game = Boot(MQGameManager.Mode.Demo);
			Listener listener = Make("Listener").AddComponent<Listener>();
			MQGameManager.RegisterObserver(MQGameManager.Event.Started, listener.Hear<MQGameManager.Event>);

			Key(KeyCode.Return, "DemoRatingGuidance");
			// DownArrow only moves the selection, so the next Return goes back to the main menu
			// instead of forward.
			Key(KeyCode.DownArrow, "DemoRatingGuidance");
			Key(KeyCode.Return, "MainMenu");
			Key(KeyCode.Return, "DemoRatingGuidance");
			Key(KeyCode.Return, "HeadphonesPlease");
			Key(KeyCode.Return, "DemoControls");
			Key(KeyCode.Return, "GameIntro");
			// Twelve seconds of the intro pass without the Started event.
			Host.Run(12f);
			Assert.Empty(listener.heard);

			RunUntil(() => listener.heard.Count > 0);
			Assert.Null(Menu);
			Assert.True(game.GetStoryScene("Demo").HasLoaded());
		}

		[Fact]
		public void StartingAStoryLoadsItAndPutsThePlayerAtTheHallwaysSpawn()
		{
			MQGameManager game = Boot(MQGameManager.Mode.Story);
			Transform spawn = MQZoneManager.instance.GetZoneComponent(MQZoneManager.Zone.F1_Hallway)._playerSpawn;
			// The spawn is moved and turned to unusual values, so matching them proves the player
			// was placed there.
			spawn.position = new Vector3(-14f, 5.4f, -7f);
			spawn.localEulerAngles = new Vector3(0f, 180f, 0f);

			game.StartGame();
			RunUntil(() => game.uiManager.currentMenuID == null);
			// The spawn's rotation shows up on the head's local angles, not on the player's body.
			Assert.Equal(spawn.position, MQPlayer.instance.transform.position);
			Assert.Equal(spawn.localEulerAngles, MQPlayer.instance.head.transform.localEulerAngles);
			Assert.Contains("Log: Loading Story Scene", Host.log);
			Assert.True(game.GetStoryScene("MovingIn").HasLoaded());
		}

		[Fact]
		public void InASandboxTheScreenClearsAndThePlayerWalksUsesTheTorchAndCrouches()
		{
			MQGameManager game = Play();
			Transform player = MQPlayer.instance.transform;
			MQPocketObject phone = MQPocketObject.instance;

			Assert.Equal(0f, GameObject.Find("Fade").GetComponent<Image>().color.a);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(game.isGamePaused);
			Assert.Equal(PocketObjectState.Held, phone.activeState);

			Vector3 start = player.position;
			Input.Hold(KeyCode.W, true);
			Host.Run(1f);
			Input.Hold(KeyCode.W, false);
			Vector3 walked = player.position - start;
			// Holding W for one second must move the player more than half a unit along the head's
			// forward direction.
			Assert.True(Vector3.Dot(walked, MQPlayer.instance.head.transform.forward) > 0.5f, "walked " + walked);

			Press(KeyCode.F);
			Assert.Equal(PocketObjectState.Placed, phone.activeState);
			// Placing the phone turns its light off, and holding it again turns the light back on.
			Assert.False(phone._light.activeSelf);
			Host.Run(1f);
			Press(KeyCode.F);
			Assert.Equal(PocketObjectState.Held, phone.activeState);
			Assert.True(phone._light.activeSelf);

			Transform head = MQPlayer.instance.head.transform;
			Press(KeyCode.C);
			Host.Run(1f);
			// Compared to one decimal place: crouching lowers the head to about 0.35, and standing
			// brings it back to about 0.7.
			Assert.Equal(0.35f, head.localPosition.y, 1);
			Press(KeyCode.C);
			Host.Run(1f);
			Assert.Equal(0.7f, head.localPosition.y, 1);
		}

		[Fact]
		public void PauseStopsTheGameAndItsInputUntilResumed()
		{
			Play();
			Key(KeyCode.Escape, "PauseMenu");
			// The pause menu stops time, and F is then ignored, so the phone stays held.
			Assert.Equal(0f, Time.timeScale);
			Vector3 start = MQPlayer.instance.transform.position;
			Press(KeyCode.F);
			Assert.Equal(PocketObjectState.Held, MQPocketObject.instance.activeState);

			Key(KeyCode.DownArrow, "PauseMenu");
			// The second pause entry opens the controls screen, and Return goes back to the pause
			// menu.
			Key(KeyCode.Return, "DemoControls");
			Key(KeyCode.Return, "PauseMenu");
			Key(KeyCode.UpArrow, "PauseMenu");
			// The first entry resumes play, closing the menu and restoring time.
			Key(KeyCode.Return, null);
			Assert.Equal(1f, Time.timeScale);
			Press(KeyCode.F);
			Assert.Equal(PocketObjectState.Placed, MQPocketObject.instance.activeState);

			Key(KeyCode.Escape, "PauseMenu");
			Key(KeyCode.Escape, null);
		}

		[Fact]
		public void QuitInThePauseMenuBootsTheGameAgainAndTheRestartKeyToo()
		{
			MQGameManager first = Play();
			Key(KeyCode.Escape, "PauseMenu");
			// Two downs select the third pause entry, which reboots into a new game manager at the
			// main menu.
			Press(KeyCode.DownArrow);
			Press(KeyCode.DownArrow);
			Press(KeyCode.Return);
			RunUntil(() => MQGameManager.instance != first && Menu == "MainMenu");

			MQGameManager second = MQGameManager.instance;
			// F5 reboots the same way from play.
			Press(KeyCode.F5);
			RunUntil(() => MQGameManager.instance != second && Menu == "MainMenu");
		}

		[Fact]
		public void QuitInTheMainMenuEndsTheProgram()
		{
			Boot();
			Press(KeyCode.DownArrow);
			Press(KeyCode.Return);
			Assert.True(Host.quitRequested);
			Assert.Contains("Log: Quit Game", Host.log);
		}

		[Fact]
		public void SwitchHouseTakesEveryZoneToTheOtherPeriodAndLoadsItsRoom()
		{
			MQGameManager game = Play();
			game.SwitchHouse();
			RunUntil(() => Host.log.Last() == "Log: House Loaded");

			MQZone[] zones = Object.FindObjectsOfType<MQZone>();
			Assert.All(zones, z => Assert.Equal(MQZoneManager.TimePeriod.Past1958, z.activeState));
			Assert.All(zones, z => Assert.True(z.GetSubScene().HasLoaded()));
			Assert.True(GameObject.Find("House - 1F Living Room/Objects58").activeSelf);
			// `GameObject.Find` only returns active objects, so this asserts that the modern-day
			// objects are absent or inactive.
			Assert.False(GameObject.Find("House - 1F Living Room/Objects15") != null);
		}

		[Fact]
		public void AnUnknownMenuOrStorySceneIsReportedAndNothingIsShown()
		{
			MQGameManager game = Boot();
			game.uiManager.DisplayMenu("NoSuchMenu");
			Assert.Contains("Warning: No menu found for screen NoSuchMenu", Host.log);
			// The unknown id is still recorded as current, but the menu canvas stays hidden.
			Assert.Equal("NoSuchMenu", Menu);
			Assert.False(game.uiManager.transform.Find("Menu Canvas").gameObject.activeSelf);

			Assert.Null(game.LoadStoryScene("NoSuchStory"));
			// The story name is wrapped as "Story Scenes/<name> [S]" in the error message.
			Assert.Contains("Error: Story Scene \"Story Scenes/NoSuchStory [S]\" not found!", Host.log);
		}
	}
}
