/*
 * Checks the game's props and world systems, such as the record player, television, telephone,
 * pickups, radio, clocks, fire, darkroom, lights, global time, cameras and render helpers, by
 * building them in code and driving them with keys, mouse and time. PropWorld holds the helpers
 * other test classes share: booting with props built during scene load, moving the player between
 * zones, and finding FMOD event instances and their parameters. PropTests adds builders that set
 * parts in front of the player's eyes, so that Use can look at a part and press Interact. Builders
 * hand their work to Host.Build and are followed by Frames, so the new components get time to run
 * before the test acts.
 */
using System.Linq;
using FMOD.Studio;
using MidQuest.Play;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Axis = MQTransformActionMultiPointRotate.Axis;
using Step = MQTransformActionMultiPointRotate.RotationAxis;
using Period = MQZoneManager.TimePeriod;
using Zone = MQZoneManager.Zone;

namespace MidQuest.Tests
{
	// The booted game with props placed in it
	public abstract class PropWorld : World
	{
		// Boots with the given props in the house (built as the game scene loads, before the house has loaded) and starts the game
		protected static MQGameManager PlayWith(System.Action props)
		{
			// Returns once the menu has closed and the zone manager knows the player's zone, so a
			// test can act on zone-bound props straight away.
			MQGameManager game = BootWith(props);
			game.StartGame();
			return RunUntil(() => game.uiManager.currentMenuID == null && MQZoneManager.instance.currentZone != Zone.Unknown);
		}

		/// <summary>
		/// Registers sandbox mode, loads scene 0, builds the props one frame later and returns once
		/// the main menu shows.
		/// </summary>
		protected static MQGameManager BootWith(System.Action props)
		{
			GameScene.Register(MQGameManager.Mode.Sandbox);
			SceneManager.LoadScene(0);
			Frames(1);
			Host.Build(props);
			return RunUntil(() => MQGameManager.instance.uiManager.currentMenuID == "MainMenu");
		}

		// The player steps (is put) into another zone
		protected static void Enter(Zone zone)
		{
			// Moves the player by the offset between the two rooms' transforms, keeping his place
			// relative to the room, then waits for the zone manager to report the new zone.
			MQPlayer.instance.transform.position += Room(zone).transform.position - Room(MQZoneManager.instance.currentZone).transform.position;
			RunUntil(() => MQZoneManager.instance.currentZone == zone);
		}

		protected static MQZone Room(Zone zone) { return MQZoneManager.instance.GetZoneComponent(zone); }

		/// <summary>
		/// Takes the newest instance with the path, since an event played again gets a new
		/// instance; Last throws if no instance with the path exists yet.
		/// </summary>
		protected static EventInstance Sound(string path) { return FMODUnity.RuntimeManager.instances.Last(i => i.path == path); }

		protected static float Parameter(EventInstance instance, string name)
		{
			float value;
			instance.getParameterValue(name, out value);
			return value;
		}
	}

	public class PropTests : PropWorld
	{
		static Transform Eyes { get { return Camera.main.transform; } }

		// A point the player looks at, this far away
		static Vector3 Ahead(float distance) { return Eyes.position + Eyes.forward * distance; }

		// The player turns to the part and presses Interact
		static void Use(Component part)
		{
			// The head is aimed at the part's centre, and two frames pass so the look registers
			// before Space, the Interact key, is pressed.
			MQPlayer.instance.head.transform.LookAt(part.transform.position);
			Frames(2);
			Press(KeyCode.Space);
		}

		// A point the player sees this many degrees to the right of straight ahead, at reach
		static Vector3 Aside(float degrees) { return Eyes.position + Quaternion.Euler(0f, degrees, 0f) * Eyes.forward * 1.2f; }

		static GameObject Thing(string name, Vector3 position)
		{
			GameObject go = Make(name, null, position);
			// A small collider to aim at and a renderer, so the object can be looked at and seen.
			go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.1f, 0.2f);
			go.AddComponent<MeshRenderer>();
			return go;
		}

		static MQLightFlickerBehaviour Flicker(Transform parent)
		{
			// A child light with a flicker behaviour, whose state the TV and fire tests read.
			GameObject glow = Make("Glow", parent);
			glow.AddComponent<Light>();
			return glow.AddComponent<MQLightFlickerBehaviour>();
		}

		static T Part<T>(string name, Transform parent, Vector3 local) where T : Component
		{
			GameObject go = Make(name, parent);
			go.transform.localPosition = local;
			// A 10 cm box collider gives the part something for the player's look to hit.
			go.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
			return go.AddComponent<T>();
		}

		static void Turned(Transform t, float x, float y, float z)
		{
			// Compares whole rotations, since Euler angles can give different triples for one
			// orientation; the message names the transform and its angles.
			Assert.True(Quaternion.Angle(t.localRotation, Quaternion.Euler(x, y, z)) < 0.1f, t.name + " at " + t.localEulerAngles);
		}

		static Camera MainCamera()
		{
			// Tagged MainCamera so that Camera.main returns it in tests that do not boot the game.
			GameObject eyes = Make("Eyes");
			eyes.tag = "MainCamera";
			return eyes.AddComponent<Camera>();
		}

		/// <summary>
		/// Day 1 at the given hour and minute.
		/// </summary>
		static MQTime At(int hour, int minute = 0) { return new MQTime { Day = 1, Hour = hour, Minute = minute }; }

		static T Tagged<T>(string tag, Zone zone) where T : Component
		{
			// Placed at the zone's room position under the given tag, for systems that look
			// objects up by tag and zone.
			GameObject go = Make(tag + " in " + zone, null, Room(zone).transform.position);
			go.tag = tag;
			return go.AddComponent<T>();
		}

		/// <summary>
		/// Holds the record player's parts so tests can reach each one after the build.
		/// </summary>
		class RecordPlayer
		{
			public MQRecordPlayerBehaviour player;
			public MQRecordPlayerVolumeBehaviour volume;
			public MQRecordPlayerSpeedBehaviour speed;
			public MQRecordPlayerTurntableBehaviour turntable;
			public MQRecordPlayerArmBehaviour arm;
		}

		static RecordPlayer BuildRecordPlayer()
		{
			RecordPlayer r = new RecordPlayer();
			Host.Build(() =>
			{
				r.player = Make("Record Player", null, Ahead(1.5f)).AddComponent<MQRecordPlayerBehaviour>();
				Transform root = r.player.transform;
				// The volume knob, 0.4 m forward, turns about Z when used.
				r.volume = Part<MQRecordPlayerVolumeBehaviour>("Volume", root, new Vector3(0f, 0f, 0.4f));
				r.volume.gameObject.AddComponent<MQTransformActionRotate>()._z = true;
				r.speed = Part<MQRecordPlayerSpeedBehaviour>("Speed", root, new Vector3(0f, 0f, -0.4f));
				// The speed knob has one 30° step about Z, the angle the speed test checks.
				r.speed.gameObject.AddComponent<MQTransformActionMultiPointRotate>()._steps = new[] { new Step(30f, 0.2f, Axis.Z, TTEasing.Type.Linear) };
				r.turntable = Make("Turntable", root).AddComponent<MQRecordPlayerTurntableBehaviour>();
				// The record is the turntable's first child; the arm test takes it off by
				// unparenting that child.
				Make("Record", r.turntable.transform).AddComponent<MQVinylBehaviour>();
				r.arm = Part<MQRecordPlayerArmBehaviour>("Arm", root, new Vector3(0f, 0.3f, 0f));
				// Two steps, 20° about Y then -10° about X, with Reverse: a playing arm rests at
				// (-10, 20, 0) and a lifted one swings back to zero.
				MQTransformActionMultiPointRotate swing = r.arm.gameObject.AddComponent<MQTransformActionMultiPointRotate>();
				swing._steps = new[] { new Step(20f, 0.3f, Axis.Y, TTEasing.Type.Sine), new Step(-10f, 0.3f, Axis.X, TTEasing.Type.Sine) };
				swing._format = MQTransformActionMultiPointRotate.RotationLoopFormat.Reverse;
			});
			Frames(2);
			return r;
		}

		/// <summary>
		/// Always the newest jazz instance, so a restarted record is found after the old one has
		/// been released.
		/// </summary>
		static EventInstance Record { get { return Sound("event:/Musical/Record 1 Jazz"); } }

		[Fact]
		public void TheKnobsTurnTheRecordPlayerOnAndOffAndSetItsSpeed()
		{
			Play();
			RecordPlayer r = BuildRecordPlayer();
			// Turning the volume knob starts the record with Vinyl FX at 1.
			Use(r.volume);
			EventInstance jazz = Record;
			Assert.Equal(PLAYBACK_STATE.PLAYING, jazz.state);
			Assert.Equal(1f, Parameter(jazz, "Vinyl FX"));
			Host.Run(2f);
			// 33.33 rpm × 2π ≈ 209.42, checked to two decimals after 2 s of spin-up; the next
			// frame must have turned the platter.
			Assert.Equal(33.33f * 2f * Mathf.PI, r.turntable.currentSpeed, 2);
			float angle = r.turntable.transform.eulerAngles.y;
			Frames(1);
			Assert.NotEqual(angle, r.turntable.transform.eulerAngles.y);

			// The speed knob switches to 78: 78 × 2π ≈ 490.09, with the knob turned 30° about Z.
			Use(r.speed);
			Host.Run(2f);
			Assert.Equal(78f * 2f * Mathf.PI, r.turntable.currentSpeed, 2);
			Turned(r.speed.transform, 0f, 0f, 30f);

			// Off drops Vinyl FX to 0 with the event still playing; within 1.5 s it stops, is
			// released and the turntable halts.
			Use(r.volume);
			Assert.Equal(0f, Parameter(jazz, "Vinyl FX"));
			Assert.Equal(PLAYBACK_STATE.PLAYING, jazz.state);
			Host.Run(1.5f);
			Assert.Equal(PLAYBACK_STATE.STOPPED, jazz.state);
			Assert.True(jazz.released);
			Assert.Equal(0f, r.turntable.currentSpeed);

			// Off and straight on again: the scratch's stop does not end the new play
			Use(r.volume);
			// Three uses from off leave it on again, and the new instance must still be playing 2
			// s later.
			Use(r.volume);
			Use(r.volume);
			Host.Run(2f);
			Assert.Equal(PLAYBACK_STATE.PLAYING, Record.state);
		}

		[Fact]
		public void TheArmPlaysAndLiftsAndTheMasterDrivesLidArmAndStutter()
		{
			Play();
			RecordPlayer r = BuildRecordPlayer();
			// Using the arm lowers it onto the record, which turns the player on; the arm's rest
			// angle is the two steps combined.
			Use(r.arm);
			RunUntil(() => r.player.playerOn);
			Assert.True(r.arm.isOnVinyl);
			Turned(r.arm.transform, -10f, 20f, 0f);
			Assert.Equal(PLAYBACK_STATE.PLAYING, Record.state);
			// Using it again lifts it at once, and within 2 s it is back at zero and the record
			// stopped.
			Use(r.arm);
			Assert.False(r.player.playerOn || r.arm.isOnVinyl);
			Host.Run(2f);
			Turned(r.arm.transform, 0f, 0f, 0f);
			Assert.Equal(PLAYBACK_STATE.STOPPED, Record.state);

			// With the record taken off, the arm stays put
			Transform vinyl = r.turntable.transform.GetChild(0);
			// With the record unparented, using the arm does nothing; the record is put back for
			// the master checks.
			vinyl.SetParent(null);
			Use(r.arm);
			Host.Run(1f);
			Assert.False(r.player.playerOn || r.arm.isOnVinyl);
			Turned(r.arm.transform, 0f, 0f, 0f);
			vinyl.SetParent(r.turntable.transform);

			MQRecordPlayerMaster master = null;
			Host.Build(() =>
			{
				// The master drives the player, the arm and a lid that rotates about X.
				master = Make("Record Master", r.player.transform).AddComponent<MQRecordPlayerMaster>();
				master._recordPlayer = r.player;
				master._arm = r.arm;
				master._lid = Make("Lid", r.player.transform).AddComponent<MQInteractTransformAction>();
				master._lid.gameObject.AddComponent<MQTransformActionRotate>()._x = true;
			});
			Frames(1);
			// Stutter is refused while the record is off: the state stays RecordOff.
			master.activeState = RecordPlayerMasterState.RecordStutter;
			Assert.Equal(RecordPlayerMasterState.RecordOff, master.activeState);
			// RecordOn opens the lid to 90° about X within 1.2 s and puts the arm on a playing
			// record.
			master.activeState = RecordPlayerMasterState.RecordOn;
			Host.Run(1.2f);
			Turned(master._lid.transform, 90f, 0f, 0f);
			Assert.True(r.player.playerOn && r.arm.isOnVinyl);

			EventInstance jazz = Record;
			// From 10000 ms, 1.8 s of stutter leaves the timeline about 1750 ms earlier; 8230 to
			// 8270 ms is accepted.
			jazz.setTimelinePosition(10000);
			master.activeState = RecordPlayerMasterState.RecordStutter;
			Host.Run(1.8f);
			int position;
			jazz.getTimelinePosition(out position);
			Assert.InRange(position, 10000 - 1770, 10000 - 1730);
			// Off turns the player off, and a stutter asked for afterwards is refused again.
			master.activeState = RecordPlayerMasterState.RecordOff;
			Assert.False(r.player.playerOn);
			master.activeState = RecordPlayerMasterState.RecordStutter;
			Assert.Equal(RecordPlayerMasterState.RecordOff, master.activeState);
		}

		[Fact]
		public void TheTelevisionShowsItsChannelChangesChannelWithNoiseAndTurnsOff()
		{
			Play();
			MQStateTelevision tv = null;
			Renderer screen = null;
			MQLightFlickerBehaviour flicker = null;
			MQChangeChannel knob = null;
			// Channel 0 is a movie and channels 1 and 2 are still textures, with channelFrames 1,
			// 2 and 4; the TV starts on channel 2.
			MovieTexture movie = new MovieTexture();
			Texture[] channels = { movie, new Texture2D(4, 4), new Texture2D(4, 4) };
			Host.Build(() =>
			{
				tv = Make("Television", null, Ahead(2f)).AddComponent<MQStateTelevision>();
				tv.channelTex = channels;
				tv.channelFrames = new[] { 1, 2, 4 };
				tv.channelNo = 2;
				// The screen's first material shows the picture and the second carries the noise
				// overlay.
				screen = Make("Television_01_Screen", tv.transform).AddComponent<MeshRenderer>();
				screen.materials = new[] { new Material(Shader.Find("Unlit/Texture")), new Material(Shader.Find("Unlit/Transparent")) };
				flicker = Flicker(tv.transform);
				knob = Part<MQChangeChannel>("Channel Knob", tv.transform, new Vector3(0f, 0f, 0.4f));
			});
			Frames(2);
			Material picture = screen.materials[0];
			Material noise = screen.materials[1];
			// The screen renderer is off until the TV is turned on.
			Assert.False(screen.enabled);

			tv.activeState = TelevisionState.On;
			flicker.activeState = LightFlickerState.On;
			Assert.True(screen.enabled);
			Assert.Same(channels[2], picture.mainTexture);
			Frames(25);
			// Channel 2 has 4 in channelFrames and the y scale is 1/4 = 0.25, so the picture shows
			// a quarter of the texture; after 25 frames the offset is 0.5.
			Assert.Equal(new Vector2(0f, 0.5f), picture.GetTextureOffset("_MainTex"));
			Assert.Equal(new Vector2(1f, 0.25f), picture.GetTextureScale("_MainTex"));
			Host.Run(2f);
			// Two seconds on, the noise overlay has faded to alpha 0.
			Assert.True(noise.GetColor("_Color").a <= 0f);

			// One use of the knob goes from channel 2 to 0, wrapping past the last of three
			// channels; the noise shows at alpha 0.2 or more and the movie plays.
			Use(knob);
			RunUntil(() => tv.channelNo == 0);
			Assert.True(noise.GetColor("_Color").a >= 0.2f);
			Assert.Same(movie, picture.mainTexture);
			Assert.True(movie.isPlaying);
			Host.Run(1f);
			// The noise is gone again within a second of the change.
			Assert.True(noise.GetColor("_Color").a <= 0f);

			// Off hides the screen and turns its flicker light off with it.
			tv.activeState = TelevisionState.Off;
			Assert.False(screen.enabled);
			Assert.Equal(LightFlickerState.Off, flicker.activeState);
		}

		[Fact]
		public void TheTelephoneIsPickedUpWithItsReceiverAndGoesInactiveWhenPutDown()
		{
			Play();
			MQStateTelephone phone = null;
			MQPickupableBehaviour receiver = null;
			Host.Build(() =>
			{
				// The receiver and the phone are the same object, 1 m ahead.
				GameObject go = Thing("Telephone Receiver", Ahead(1f));
				receiver = go.AddComponent<MQPickupableBehaviour>();
				receiver._isObjectHoldable = true;
				phone = go.AddComponent<MQStateTelephone>();
			});
			Frames(2);
			// The first Interact only inspects the receiver, so the phone still rings; the second
			// takes it into the hand and answers.
			phone.activeState = TelephoneState.Ringing;

			Press(KeyCode.Space);
			Assert.Equal(TelephoneState.Ringing, phone.activeState);
			Press(KeyCode.Space);
			Assert.Equal(PickUpState.Held, receiver.activeState);
			Assert.Equal(TelephoneState.PickedUp, phone.activeState);
			Host.Run(1f);

			// Right mouse drops it; the phone stays PickedUp for a moment and is Inactive within
			// 0.2 s.
			Press(KeyCode.Mouse1);
			Assert.Equal(PickUpState.Dropped, receiver.activeState);
			Assert.Equal(TelephoneState.PickedUp, phone.activeState);
			Host.Run(0.2f);
			Assert.Equal(TelephoneState.Inactive, phone.activeState);
		}

		[Fact]
		public void ADroppedObjectGoesBackToItsPlaceOnceThePlayerHasWalkedAway()
		{
			MQPickupableBehaviour cup = null;
			Vector3 start = Vector3.zero;
			// Built while the game loads, so start holds the cup's first position for the later
			// checks.
			PlayWith(() =>
			{
				GameObject go = Thing("Cup", start = Ahead(1f));
				go.AddComponent<MQStateVisibility>();
				cup = go.AddComponent<MQPickupableBehaviour>();
				cup._isObjectHoldable = true;
				go.AddComponent<MQResetPosition>();
			});
			// Once dropped it falls away, more than 0.5 m from where it started.
			Take(cup);
			Press(KeyCode.Mouse1);
			Host.Run(1f);
			Assert.Equal(PickUpState.Dropped, cup.activeState);
			Assert.True((cup.transform.position - start).magnitude > 0.5f);

			// Two metres of walking away sends it back to within 1 cm of its place, visible.
			MQPlayer.instance.transform.position += new Vector3(2f, 0f, 0f);
			Host.Run(1f);
			Assert.True((cup.transform.position - start).magnitude < 0.01f);
			Assert.Equal(VisibilityState.Visible, cup.GetComponent<MQStateVisibility>().activeState);
		}

		[Fact]
		public void TheRadioTunesWhileInspectedAndIsSilencedInModernDay()
		{
			Play();
			MQZone hallway = Room(Zone.F1_Hallway);
			// The hallway is switched to 1958, and the test waits for its reload before building
			// the radio.
			hallway.activeState = Period.Past1958;
			RunUntil(() => !hallway.isLoading);
			MQRadioTuner radio = null;
			Host.Build(() =>
			{
				GameObject go = Thing("Radio", Ahead(1f));
				go.AddComponent<MQPickupableBehaviour>();
				radio = go.AddComponent<MQRadioTuner>();
				radio._dial = Make("Dial", go.transform).transform;
			});
			Frames(2);

			// Interact inspects the radio, which starts the tuning sound at 0.
			Press(KeyCode.Space);
			EventInstance tune = Sound("event:/SFX/Player SFX/Hand Foley/Radio");
			Assert.Equal(PLAYBACK_STATE.PLAYING, tune.state);
			Assert.Equal(0f, Parameter(tune, "Tuning"));
			// Fifteen mouse moves of 10 reach Tuning 0.3, that is 0.02 per move.
			for (int i = 0; i < 15; ++i)
			{
				Input.MoveMouse(10f, 0f);
				Frames(1);
			}
			Assert.Equal(0.3f, Parameter(tune, "Tuning"), 2);
			Host.Run(2f);
			// After 2 s the dial has turned to 359 × 0.3 ≈ 107.7° about Z.
			Assert.Equal(359f * 0.3f, radio._dial.localEulerAngles.z, 0);

			// Modern day stops and releases the tuning sound at once, and the dial returns to 0
			// within 2 s.
			hallway.activeState = Period.ModernDay;
			Assert.Equal(PLAYBACK_STATE.STOPPED, tune.state);
			Assert.True(tune.released);
			Host.Run(2f);
			Assert.Equal(0f, radio._dial.localEulerAngles.z, 0);
		}

		[Fact]
		public void TheClockHandsFollowTheTimeAndItTicksOnlyIn1958WhileThePlayerIsInItsRoom()
		{
			Play();
			MQZone hallway = Room(Zone.F1_Hallway);
			MQClockHands clock = null;
			Host.Build(() =>
			{
				// The clock is bound to the hallway, where the player is when the game starts.
				clock = Make("Clock", null, Ahead(2f)).AddComponent<MQClockHands>();
				clock._zone = Zone.F1_Hallway;
				clock._hourHand = Make("Hour Hand", clock.transform).transform;
				clock._minuteHand = Make("Minute Hand", clock.transform).transform;
			});
			Frames(2);
			EventInstance tick = Sound("event:/SFX/Clocks");
			// In modern day the clock is silent.
			Assert.Equal(PLAYBACK_STATE.STOPPED, tick.state);

			hallway.activeState = Period.Past1958;
			Assert.Equal(PLAYBACK_STATE.PLAYING, tick.state);
			// At 3:30 the minute hand is at 30/60 × 360 = 180° and the hour hand at 3.5/12 × 360 =
			// 105°.
			MQGlobalTime.instance.SetTime(At(3, 30));
			Turned(clock._minuteHand, 0f, 0f, 180f);
			Turned(clock._hourHand, 0f, 0f, 105f);
			// At 60× a 3 s run adds about three game minutes of 6° each, taking the minute hand
			// from 180° to about 198°.
			MQGlobalTime.instance.SetTimeScale(60f);
			Host.Run(3f);
			Assert.InRange(clock._minuteHand.localEulerAngles.z, 197f, 198.5f);

			// Ticking stops while the player is in the living room and resumes when he is back.
			Enter(Zone.F1_LivingRoom);
			Assert.Equal(PLAYBACK_STATE.STOPPED, tick.state);
			Enter(Zone.F1_Hallway);
			Assert.Equal(PLAYBACK_STATE.PLAYING, tick.state);

			// Back in modern day the tick stops.
			hallway.activeState = Period.ModernDay;
			Assert.Equal(PLAYBACK_STATE.STOPPED, tick.state);
		}

		[Fact]
		public void ThePendulumSwings()
		{
			// No game is booted. After 0.5 s the pendulum is at 5° and after 1.5 s at 355°, the
			// same 5° the other way as eulerAngles reports it in 0 to 360.
			Transform pendulum = Make("Pendulum").AddComponent<MQPendulumSwingBehaviour>().transform;
			Host.Run(0.5f);
			Assert.Equal(5f, pendulum.eulerAngles.z, 2);
			Host.Run(1f);
			Assert.Equal(355f, pendulum.eulerAngles.z, 2);
		}

		[Fact]
		public void TheFireBurnsWhenActiveItsLoopOnlyIn1958AndChangesWaitUntilUnseen()
		{
			Play();
			MQZone hallway = Room(Zone.F1_Hallway);
			MQFireplaceBehaviour fire = null;
			MQLightFlickerBehaviour flicker = null;
			Host.Build(() =>
			{
				// Three metres ahead and in view; _changesAreUnseen holds state changes back while
				// the player can see it.
				GameObject go = Thing("Fireplace", Ahead(3f));
				fire = go.AddComponent<MQFireplaceBehaviour>();
				fire._location = Zone.F1_Hallway;
				fire._changesAreUnseen = true;
				fire._fireParticle = Make("Fire", go.transform).AddComponent<ParticleSystem>();
				fire._smokeParticle = Make("Smoke", go.transform).AddComponent<ParticleSystem>();
				flicker = Flicker(go.transform);
			});
			Frames(2);
			EventInstance loop = Sound("event:/SFX/Ambient FX/Fire Loop");
			// It starts Active, with fire, smoke and flicker on, but its loop stays silent outside
			// 1958.
			Assert.Equal(FlameState.Active, fire.activeState);
			Assert.True(fire._fireParticle.isPlaying && fire._smokeParticle.isPlaying);
			Assert.Equal(LightFlickerState.On, flicker.activeState);
			Assert.Equal(PLAYBACK_STATE.STOPPED, loop.state);

			// In 1958 the loop plays, with its Door State set to Large.
			hallway.activeState = Period.Past1958;
			Assert.Equal(PLAYBACK_STATE.PLAYING, loop.state);
			Assert.Equal((float)MQZoneManager.DoorSize.Large, Parameter(loop, "Door State"));

			// While the player looks at it the change to Inactive is held back; after he turns
			// 180° it takes effect within five frames.
			fire.activeState = FlameState.Inactive;
			Frames(5);
			Assert.Equal(FlameState.Active, fire.activeState);
			MQPlayer.instance.head.transform.Rotate(new Vector3(0f, 180f, 0f), Space.World);
			Frames(5);
			Assert.Equal(FlameState.Inactive, fire.activeState);
			Assert.False(fire._fireParticle.isPlaying || fire._smokeParticle.isPlaying);
			Assert.Equal(LightFlickerState.Off, flicker.activeState);
			Assert.Equal(PLAYBACK_STATE.STOPPED, loop.state);

			// Leaving 1958 and coming back does not restart the loop while the fire is out.
			hallway.activeState = Period.ModernDay;
			hallway.activeState = Period.Past1958;
			Assert.Equal(PLAYBACK_STATE.STOPPED, loop.state);

			// A burning fire that goes (the scene unloads) takes its loop with it
			fire.activeState = FlameState.Active;
			Frames(5);
			Assert.Equal(PLAYBACK_STATE.PLAYING, loop.state);
			// Destroying a burning fire stops and releases its loop within a frame.
			Object.Destroy(fire.gameObject);
			Frames(1);
			Assert.Equal(PLAYBACK_STATE.STOPPED, loop.state);
			Assert.True(loop.released);
		}

		// The player takes the object in reach into the hand (Interact inspects, Interact again holds)
		static void Take(Component thing)
		{
			// Two presses: the first inspects, the second takes it in hand; a second passes for it
			// to settle there.
			Use(thing);
			Press(KeyCode.Space);
			Host.Run(1f);
		}

		/// <summary>
		/// Holds the darkroom's parts so the test can reach each one after the build.
		/// </summary>
		class Darkroom
		{
			public MQPhotoProjectorBehaviour projector;
			public Light lamp;
			public MQFilm film;
			public MQPhotoDeveloper paper;
			public Material emulsion;
			public MQReceivableBehaviour tray;
		}

		static Darkroom BuildDarkroom()
		{
			Darkroom d = new Darkroom();
			Host.Build(() =>
			{
				// The emulsion is the paper's second material; the test reads its _Photo,
				// _ColourIntensity and _PhotoOpacity.
				d.emulsion = new Material(Shader.Find("Custom/MQPhotoDevelop"));
				GameObject paper = Thing("Photo Paper", Aside(-15f));
				paper.GetComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Standard")), d.emulsion };
				paper.AddComponent<MQPickupableBehaviour>()._isObjectHoldable = true;
				d.paper = paper.AddComponent<MQPhotoDeveloper>();
				// A one-second development time keeps the rinse check short.
				d.paper._developmentTime = 1f;
				d.tray = Thing("Tray", Aside(15f)).AddComponent<MQReceivableBehaviour>();
				d.paper._tray = d.tray.gameObject;

				GameObject film = Thing("Film", Aside(-40f));
				film.AddComponent<MQPickupableBehaviour>()._isObjectHoldable = true;
				d.film = film.AddComponent<MQFilm>();
				d.film.photo = new Texture2D(64, 64);
				// The projector sits on a stand that also holds its lamp, which starts off; the
				// projector is given the paper to expose.
				GameObject stand = Make("Projector Stand", null, Aside(40f));
				d.projector = Thing("Projector", Aside(40f)).AddComponent<MQPhotoProjectorBehaviour>();
				d.projector.transform.SetParent(stand.transform, true);
				d.projector.gameObject.AddComponent<MQReceivableBehaviour>();
				d.projector._photo = d.paper;
				d.lamp = Make("Lamp", stand.transform).AddComponent<Light>();
				d.lamp.enabled = false;
			});
			Frames(2);
			// The phone goes back in the pocket: receivers take from the left hand
			Press(KeyCode.F);
			// A second for the phone to be pocketed before the test starts taking things.
			Host.Run(1f);
			return d;
		}

		[Fact]
		public void TheFilmIsProjectedOntoThePaperAndThePaperRinsedInTheTray()
		{
			Play();
			Darkroom d = BuildDarkroom();
			// Given to the projector, the film becomes its child, and the projector's sound plays
			// with Off switch at 0.
			Take(d.film);
			Use(d.projector);
			Host.Run(0.6f);
			Assert.Same(d.projector.transform, d.film.transform.parent);
			// The lamp shows the photo as its cookie and the emulsion takes the same texture, with
			// colour partway in at 0.6 s.
			EventInstance projector = Sound("event:/SFX/Projector");
			Assert.Equal(PLAYBACK_STATE.PLAYING, projector.state);
			Assert.Equal(0f, Parameter(projector, "Off switch"));
			Assert.True(d.lamp.enabled);
			Assert.Same(d.film.photo, d.lamp.cookie);
			Assert.Same(d.film.photo, d.emulsion.GetTexture("_Photo"));
			Assert.InRange(d.emulsion.GetFloat("_ColourIntensity"), 0.01f, 0.99f);
			// By 1.6 s exposure is complete: colour at 1, lamp off, Off switch at 1.
			Host.Run(1f);
			Assert.Equal(1f, d.emulsion.GetFloat("_ColourIntensity"));
			Assert.False(d.lamp.enabled);
			Assert.Equal(1f, Parameter(projector, "Off switch"));

			// In the tray the photo fades in over about a second: still Undeveloped at 0.6 s,
			// Developed by 2.1 s, and the tray no longer enabled.
			Take(d.paper);
			Use(d.tray);
			Host.Run(0.6f);
			Assert.InRange(d.emulsion.GetFloat("_PhotoOpacity"), 0.01f, 0.99f);
			Assert.Equal(DevelopedState.Undeveloped, d.paper.activeState);
			Host.Run(1.5f);
			Assert.Equal(DevelopedState.Developed, d.paper.activeState);
			Assert.Equal(1f, d.emulsion.GetFloat("_PhotoOpacity"));
			Assert.False(d.tray.enabled);
		}

		[Fact]
		public void TheReflectionProbeRendersAgainAfterAnObservedLightChanges()
		{
			MQLight main = null;
			ReflectionProbe probe = null;
			PlayWith(() =>
			{
				// Three parents' bedroom lights registered as 1958 items by category and index;
				// main keeps the first, MainLight.
				probe = Make("Parents Bedroom Reflection Probe").AddComponent<ReflectionProbe>();
				probe.gameObject.AddComponent<MQRefreshReflectionProbe>();
				foreach (MQHouse.ParentsBedroom lamp in new[] { MQHouse.ParentsBedroom.MainLight, MQHouse.ParentsBedroom.BedsideLampA, MQHouse.ParentsBedroom.BedsideLampB })
				{
					GameObject go = Make(lamp.ToString());
					MQItem item = go.AddComponent<MQItem>();
					item._timePeriod = MQItem.TimePeriod.Past1958;
					item._category = (int)MQHouse.Category.ParentsBedroom;
					item._index = (int)lamp;
					MQLight light = go.AddComponent<MQLight>();
					main = main ?? light;
				}
			});
			// Each re-render of the probe logs one line with its name, so this counts renders.
			System.Func<int> renders = () => Host.log.Count(l => l == "Log: RefreshReflectionProbe: Parents Bedroom Reflection Probe");

			// The render comes between 0.25 s and 0.4 s after the light changes.
			main.activeState = LightState.On;
			Host.Run(0.25f);
			Assert.Equal(0, renders());
			Host.Run(0.15f);
			Assert.Equal(1, renders());

			// A disabled probe is not re-rendered when a light changes again.
			probe.enabled = false;
			main.activeState = LightState.Off;
			Host.Run(0.5f);
			Assert.Equal(1, renders());
		}

		[Fact]
		public void TheLightManagerLightsTheCurrentZoneAndFlicksItsSwitchesWhenTheHouseHasLoaded()
		{
			Light hallway = null, livingRoom = null;
			MQLightSwitch hallwaySwitch = null, livingRoomSwitch = null;
			Zone hall = Zone.F1_Hallway, living = Zone.F1_LivingRoom;
			PlayWith(() =>
			{
				// Only the living room is selected as a light-switch zone; both rooms get a tagged
				// light and switch.
				MQLightManager manager = Make("Light Manager").AddComponent<MQLightManager>();
				manager._lightSwitchZones.SetZoneSelected(living, true);
				hallway = Tagged<Light>("Light", hall);
				livingRoom = Tagged<Light>("Light", living);
				hallwaySwitch = Tagged<MQLightSwitch>("Light Switch", hall);
				livingRoomSwitch = Tagged<MQLightSwitch>("Light Switch", living);
			});
			// Once the house has loaded, the switch in the selected zone is on and the other off.
			Assert.Equal(LightSwitchState.LightOn, livingRoomSwitch.activeState);
			Assert.Equal(LightSwitchState.LightOff, hallwaySwitch.activeState);

			// Only the current zone's light is enabled, and it follows the player from room to
			// room.
			Enter(living);
			Assert.False(hallway.enabled);
			Assert.True(livingRoom.enabled);
			Enter(hall);
			Assert.True(hallway.enabled);
			Assert.False(livingRoom.enabled);
		}

		[Fact]
		public void TheSunTurnsWithTheGlobalTimeAndTakesItsColours()
		{
			// Built without booting, with the sun 10 m along -Z under a pivot the time turns.
			MQGlobalTime time = Make("Global Time").AddComponent<MQGlobalTime>();
			Transform pivot = Make("Sun Pivot").transform;
			MQDayNightLight sun = null;
			Material sky = new Material(Shader.Find("Skybox/Procedural"));
			Host.Build(() =>
			{
				sun = Make("Sun", pivot, new Vector3(0f, 0f, -10f)).AddComponent<MQDayNightLight>();
				sun._skyboxMaterialShared = sky;
				sun._registerWithGlobalTime = true;
				sun._sunGradient.SetKeys(new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.white, 1f) }, new GradientAlphaKey[0]);
				sun._ambientLightGradient.SetKeys(new[] { new GradientColorKey(Color.blue, 0f), new GradientColorKey(Color.red, 1f) }, new GradientAlphaKey[0]);
			});
			Frames(1);

			// 6:00 is a quarter of the day: the pivot is at 90° about X and both gradients are
			// read at 0.25, giving red 0.25 from black to white and from blue to red.
			time.SetTime(At(6));
			Turned(pivot, 90f, 0f, 0f);
			Assert.Equal(0.25f, sun.GetComponent<Light>().color.r, 3);
			Assert.Equal(0.25f, RenderSettings.ambientSkyColor.r, 3);
			Assert.Equal((Vector4)sun.transform.position.normalized, RenderSettings.skybox.GetVector("_LightDir"));

			// 3600× for 1 s adds one hour: at 7:00 the pivot is at 7/24 × 360 = 105°.
			time.SetTimeScale(3600f);
			Host.Run(1f);
			Assert.Equal(7, MQGlobalTime.GlobalTime.Hour);
			Assert.InRange(Quaternion.Angle(pivot.localRotation, Quaternion.Euler(105f, 0f, 0f)), 0f, 1f);
		}

		[Fact]
		public void TheGlobalTimeTicksSkipsAndStops()
		{
			MQGlobalTime time = Make("Global Time").AddComponent<MQGlobalTime>();
			Listener listener = Make("Listener").AddComponent<Listener>();
			MQGlobalTime.RegisterObserver(MQGlobalTime.GlobalTimeEvent.HasHitTargetTime, listener.Hear<MQGlobalTime.GlobalTimeEvent>);
			// SetTime alone does not start the clock: a second later it still reads 06:00.
			time.SetTime(At(6));
			Host.Run(1f);
			Assert.Equal("Day 1, 06:00:00", MQGlobalTime.GlobalTime.ToString());

			// After ResumeTime, 0.6 s of play advances the clock one minute.
			time.ResumeTime();
			Host.Run(0.6f);
			Assert.Equal("Day 1, 06:01:00", MQGlobalTime.GlobalTime.ToString());

			// The 30-minute skip lands in 0.15 to 0.25 s, raises HasHitTargetTime, and the time
			// then holds at the target.
			float start = Time.time;
			time.SkipToTime(At(6, 30), true);
			RunUntil(() => listener.heard.Contains(MQGlobalTime.GlobalTimeEvent.HasHitTargetTime));
			Assert.InRange(Time.time - start, 0.15f, 0.25f);
			Assert.Equal("Day 1, 06:30:00", MQGlobalTime.GlobalTime.ToString());
			Host.Run(1f);
			Assert.Equal("Day 1, 06:30:00", MQGlobalTime.GlobalTime.ToString());

			// A skip to an earlier time is refused with a warning, and ResumeTime followed by
			// StopTime leaves the clock still.
			time.SkipToTime(At(6), true);
			Assert.Contains("Warning: Tried time skipping backwards! No time skip will happen.", Host.log);
			time.ResumeTime();
			time.StopTime();
			Host.Run(1f);
			Assert.Equal("Day 1, 06:30:00", MQGlobalTime.GlobalTime.ToString());

			// the days count on past the 31st, and a skip may aim beyond it
			time.SetTime(new MQTime { Day = 31, Hour = 23, Minute = 59 });
			time.ResumeTime();
			Host.Run(1f);
			Assert.StartsWith("Day 32, 00:0", MQGlobalTime.GlobalTime.ToString());
			// At a speed of 1000000 the skip to day 40 arrives quickly; the listener's second
			// HasHitTargetTime marks it.
			time.SkipToTime(new MQTime { Day = 40, Hour = 6 }, true, 1000000f);
			RunUntil(() => listener.heard.Count == 2);
			Assert.Equal("Day 40, 06:00:00", MQGlobalTime.GlobalTime.ToString());
		}

		[Fact]
		public void DepthOfFocusFocusesOnWhatTheCameraLooksAt()
		{
			// The expected 3.5 is the distance to the near face of the 1 m box centred at z = 4,
			// reached within 5 s.
			DepthOfFieldScatter field = MainCamera().gameObject.AddComponent<DepthOfFieldScatter>();
			Make("Wall", null, new Vector3(0f, 0f, 4f)).AddComponent<BoxCollider>();
			Make("Focus").AddComponent<MQDepthOfFocus>();
			Host.Run(5f);
			Assert.Equal(3.5f, field.focalLength, 1);

			// A focus pointed at a camera with no depth-of-field effect deactivates its own
			// object.
			MQDepthOfFocus blind = Make("Other Focus").AddComponent<MQDepthOfFocus>();
			blind._camera = Make("Camera Without Depth Of Field").AddComponent<Camera>();
			Frames(1);
			Assert.False(blind.gameObject.activeSelf);
		}

		[Fact]
		public void TheCameraBookmarkerTakesOverFromTheMainCameraWithoutTheGUIAndGivesItBackToPlay()
		{
			Play();
			Camera main = Camera.main;
			GameObject hud = GameObject.Find("HUD Canvas");
			// Adding the bookmarker moves its camera to where the main camera is.
			Camera cut = Make("Cut Camera").AddComponent<Camera>();
			MQCameraBookmarker bookmarker = cut.gameObject.AddComponent<MQCameraBookmarker>();
			Assert.Equal(main.transform.position, cut.transform.position);

			// Enabling swaps the cameras and hides the HUD; disabling gives both back.
			bookmarker.EnableCamera(true);
			Assert.False(main.enabled);
			Assert.True(cut.enabled);
			Assert.False(hud.activeSelf);
			bookmarker.EnableCamera(false);
			Assert.True(main.enabled);
			Assert.False(cut.enabled);
			Assert.True(hud.activeSelf);

			// Afterwards the player still walks: half a second of W moves him more than 0.5 m.
			Vector3 start = MQPlayer.instance.transform.position;
			Input.Hold(KeyCode.W, true);
			Host.Run(0.5f);
			Input.Hold(KeyCode.W, false);
			Assert.True((MQPlayer.instance.transform.position - start).magnitude > 0.5f);
		}

		[Fact]
		public void WaitingForAZoneLastsUntilItIsInThePeriod()
		{
			Play();
			// Waiting lasts until SwitchHouse's reload logs House Loaded with the living room in
			// 1958.
			MQWaitForZone wait = new MQWaitForZone(Zone.F1_LivingRoom, Period.Past1958);
			Assert.True(wait.keepWaiting);
			MQGameManager.instance.SwitchHouse();
			RunUntil(() => Host.log.Last() == "Log: House Loaded");
			Assert.False(wait.keepWaiting);
		}

		[Fact]
		public void LightingAndPoseHelpersDoTheirWork()
		{
			// Both readings fit a ping-pong of time × speed over 0 to 1 scaled by maxIntensity: 1
			// s gives 0.5 × 2 = 1, and 2.5 s gives 1.25, folded back to 0.75, × 2 = 1.5.
			MQPingPongBounceLighting bounce = Make("Bounce").AddComponent<MQPingPongBounceLighting>();
			bounce.speed = 0.5f;
			bounce.maxIntensity = 2f;
			Animator animator = Make("Mannequin").AddComponent<Animator>();
			MQMannequinPose pose = animator.gameObject.AddComponent<MQMannequinPose>();
			pose.animationName = "Sitting";
			Host.Run(1f);
			Assert.Equal(1f, bounce.GetComponent<Light>().bounceIntensity, 3);
			Host.Run(1.5f);
			Assert.Equal(1.5f, bounce.GetComponent<Light>().bounceIntensity, 3);
			// The mannequin is held still on its Sitting animation.
			Assert.Equal(0f, animator.speed);
			Assert.Equal("Sitting", animator.currentStateName);

			Camera camera = MainCamera();
			MQIllustration illustration = camera.gameObject.AddComponent<MQIllustration>();
			// Two pre-renders still leave a single command buffer on the camera, and disabling the
			// component removes it.
			Host.Send(illustration, "OnPreRender");
			Host.Send(illustration, "OnPreRender");
			Assert.Equal("Deferred custom lights", camera.GetCommandBuffers(UnityEngine.Rendering.CameraEvent.AfterLighting).Single().name);
			illustration.enabled = false;
			Assert.Empty(camera.GetCommandBuffers(UnityEngine.Rendering.CameraEvent.AfterLighting));
		}

		[Fact]
		public void TheSandboxTransitionStartsOnNAndEndsAfterItsDuration()
		{
			// The edge starts disabled and the trigger at (1, 2, 3) drives the wall material.
			Camera camera = MainCamera();
			Material wall = new Material(Shader.Find("Transition"));
			TransitionEdgeCommanBuffer edge = null;
			TransitionTriggerTest trigger = null;
			Host.Build(() =>
			{
				edge = Make("Edge").AddComponent<TransitionEdgeCommanBuffer>();
				edge.meshMaterial = new Material(Shader.Find("Transition Edge"));
				edge.enabled = false;
				trigger = Make("Trigger", null, new Vector3(1f, 2f, 3f)).AddComponent<TransitionTriggerTest>();
				trigger.materials = new[] { wall };
				trigger.bufferController = edge;
			});
			Host.Run(1f);

			// N starts the transition: edge on, origin (1, 2, 3, 0), speed 0.005, depth texture
			// requested.
			Press(KeyCode.N);
			Assert.True(edge.enabled);
			Assert.Equal(new Vector4(1f, 2f, 3f, 0f), wall.GetVector("_TransitionOrigin"));
			Assert.Equal(0.005f, wall.GetFloat("_Speed"));
			Assert.Equal(DepthTextureMode.Depth, camera.depthTextureMode);
			// A pre-render adds one Transition Edge buffer; within 0.6 s the edge is off and the
			// buffer gone.
			Host.Send(edge, "OnPreRender");
			Assert.Equal("Transition Edge", camera.GetCommandBuffers(UnityEngine.Rendering.CameraEvent.AfterEverything).Single().name);
			Host.Run(0.6f);
			Assert.False(edge.enabled);
			Assert.Empty(camera.GetCommandBuffers(UnityEngine.Rendering.CameraEvent.AfterEverything));
		}
	}
}
