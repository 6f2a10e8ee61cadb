/*
 * Checks the FMOD events behind the player's sounds: footsteps and the surfaces under them,
 * stairs, the heartbeat, the rain and the tension music. Most tests boot the game through Play or
 * BootWith from PropWorld, then find the event instance by path through Sound and read its values
 * through Parameter. Volume builds a trigger box carrying a given component at a chosen spot so
 * the player can be moved into it. Zone changes go through Enter, which moves the player by the
 * offset between two rooms and waits until the zone manager agrees.
 */
using FMOD.Studio;
using UnityEngine;
using Xunit;

namespace MidQuest.Tests
{
	// The player's sounds: footsteps, heartbeat, rain and tension
	public class PlayerSoundTests : PropWorld
	{
		/// <summary>
		/// Shorthands for the two zones the tests move the player between.
		/// </summary>
		const MQZoneManager.Zone Hallway = MQZoneManager.Zone.F1_Hallway, LivingRoom = MQZoneManager.Zone.F1_LivingRoom;

		/// <summary>
		/// Builds a trigger box 1 m square and 4 m tall at the position, with the requested
		/// component on the same object.
		/// </summary>
		static T Volume<T>(string name, Vector3 position) where T : Component
		{
			GameObject go = Make(name, null, position);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(1f, 4f, 1f);
			return go.AddComponent<T>();
		}

		[Fact]
		public void FootstepsTakeTheZonesSurfaceAndReverbAndPlayWhileWalking()
		{
			Play();
			MQZone living = Room(LivingRoom);
			// The living room's surface and reverb are set before the player enters it, so
			// entering is what applies them.
			living._commonSurface = MQFootsteps.FloorSurface.Hardfloor;
			living._audioReverb = 0.6f;
			EventInstance steps = Sound("event:/Player SFX/Footsteps");
			Assert.Equal(PLAYBACK_STATE.STOPPED, steps.state);

			// Footsteps play while W is held and stop within a second of letting go.
			Input.Hold(KeyCode.W, true);
			Host.Run(0.5f);
			Assert.Equal(PLAYBACK_STATE.PLAYING, steps.state);
			Input.Hold(KeyCode.W, false);
			Host.Run(1f);
			Assert.Equal(PLAYBACK_STATE.STOPPED, steps.state);

			// The living room gives hard floor and 0.6 reverb; the hallway, left unset, is
			// expected to give carpet and no reverb.
			Enter(LivingRoom);
			Assert.Equal((float)MQFootsteps.FloorSurface.Hardfloor, Parameter(steps, "Surface"));
			Assert.Equal(0.6f, Parameter(steps, "Reverb"));
			Enter(Hallway);
			Assert.Equal((float)MQFootsteps.FloorSurface.Carpet, Parameter(steps, "Surface"));
			Assert.Equal(0f, Parameter(steps, "Reverb"));
		}

		[Fact]
		public void StairsAndAUniqueSurfaceActWhileThePlayerIsOnThem()
		{
			Play();
			Transform player = MQPlayer.instance.transform;
			Vector3 step = new Vector3(0f, 0f, 3f);
			// Both volumes sit on the same spot 3 m ahead, so a single move puts the player on the
			// stair carpet and the stairs together.
			Volume<MQUniqueSurface>("Stair Carpet", player.position + step)._surface = MQFootsteps.FloorSurface.Stairs;
			Volume<MQZoneStairs>("Stairs", player.position + step);
			EventInstance steps = Sound("event:/Player SFX/Footsteps");
			// A frame passes for the new volumes before the player is moved into them.
			Frames(1);
			player.position += step;
			Frames(2);
			Assert.Equal((float)MQFootsteps.FloorSurface.Stairs, Parameter(steps, "Surface"));
			Assert.True(MQPlayer.instance.moveScript.isOnStairs);
			// Stepping back out restores the carpet surface and clears the stairs flag.
			player.position -= step;
			Frames(2);
			Assert.Equal((float)MQFootsteps.FloorSurface.Carpet, Parameter(steps, "Surface"));
			Assert.False(MQPlayer.instance.moveScript.isOnStairs);
		}

		[Fact]
		public void TheHeartBeatStepsUpToFasterAndDownToSlow()
		{
			// No game is booted: the heartbeat is built and driven on its own.
			MQHeartBeat heart = Make("Heart").AddComponent<MQHeartBeat>();
			Frames(1);
			EventInstance beat = Sound("event:/SFX/Player SFX/Heartbeat adjustable");
			// Five steps each way; the expected ends are Faster with Speed 4 and Slow with Speed
			// 1, and the beat keeps playing at Slow.
			for (int i = 0; i < 5; ++i) heart.IncreaseHeartBeat();
			Assert.Equal(MQHeartBeat.BeatFrequency.Faster, heart.activeState);
			Assert.Equal(4f, Parameter(beat, "Speed"));
			for (int i = 0; i < 5; ++i) heart.DecreaseHeartBeat();
			Assert.Equal(MQHeartBeat.BeatFrequency.Slow, heart.activeState);
			Assert.Equal(1f, Parameter(beat, "Speed"));
			Assert.Equal(PLAYBACK_STATE.PLAYING, beat.state);
		}

		[Fact]
		public void TheRainStartsWithTheGameFollowsThePlayerAndItsIntensity()
		{
			// The rain is built during boot with one node far off and one 2 m from the hallway;
			// the near node's position is kept to check where the sound goes.
			MQRainMaster rain = null;
			Vector3 near = Vector3.zero;
			MQGameManager game = BootWith(() =>
			{
				rain = Make("Rain").AddComponent<MQRainMaster>();
				Make("Far Node", rain.transform, new Vector3(50f, 0f, 50f));
				near = Make("Near Node", rain.transform, Room(Hallway).transform.position + new Vector3(2f, 0f, 0f)).transform.position;
			});
			EventInstance sound = Sound("event:/SFX/Ambient FX/Rain System");
			// High is set before the game starts: the event plays at once, but the component stays
			// disabled and the sound is not moved off x = 0.
			rain.activeState = MQRainMaster.RainIntensity.High;
			Assert.Equal(PLAYBACK_STATE.PLAYING, sound.state);
			Frames(2);
			Assert.False(rain.enabled);
			Assert.Equal(0f, sound.attributes.position.x);

			// Once the game has started the component is enabled and the sound is placed at the
			// near node.
			game.StartGame();
			RunUntil(() => game.uiManager.currentMenuID == null);
			Assert.True(rain.enabled);
			Assert.Equal(near.x, sound.attributes.position.x);
			// Sixty frames in a row must all keep High within 0.6 to 1.
			for (int i = 0; i < 60; ++i)
			{
				Frames(1);
				Assert.InRange(Parameter(sound, "Intensity"), 0.6f, 1f);
			}

			// Off stops the event and zeroes its intensity at once; Low restarts it within ten
			// frames at 0 to 0.2.
			rain.activeState = MQRainMaster.RainIntensity.Off;
			Assert.Equal(PLAYBACK_STATE.STOPPED, sound.state);
			Assert.Equal(0f, Parameter(sound, "Intensity"));
			rain.activeState = MQRainMaster.RainIntensity.Low;
			Frames(10);
			Assert.Equal(PLAYBACK_STATE.PLAYING, sound.state);
			Assert.InRange(Parameter(sound, "Intensity"), 0f, 0.2f);

			// Destroying the rain object stops and releases its event within a frame.
			Object.Destroy(rain.gameObject);
			Frames(1);
			Assert.True(sound.released);
			Assert.Equal(PLAYBACK_STATE.STOPPED, sound.state);
		}

		[Fact]
		public void TensionPlaysInItsZonesOrOnItsFloorAndFadesOutElsewhere()
		{
			Play();
			// One controller is bound to the living room alone, the other to the whole first
			// floor.
			MQTensionController room = Make("Room Tension").AddComponent<MQTensionController>();
			room._audioEventTension = "event:/Tension/Living Room";
			room._zones = new[] { LivingRoom };
			MQTensionController floor = Make("Floor Tension").AddComponent<MQTensionController>();
			floor._audioEventTension = "event:/Tension/First Floor";
			floor._zoneFloor = MQZoneManager.ZoneFloor.First;
			// Before any Enter only the floor tension plays; the living room one waits for its
			// zone.
			Frames(1);
			EventInstance roomSound = Sound("event:/Tension/Living Room"), floorSound = Sound("event:/Tension/First Floor");
			Assert.Equal(PLAYBACK_STATE.STOPPED, roomSound.state);
			Assert.Equal(PLAYBACK_STATE.PLAYING, floorSound.state);

			Enter(LivingRoom);
			Assert.Equal(PLAYBACK_STATE.PLAYING, roomSound.state);
			Assert.Equal(PLAYBACK_STATE.PLAYING, floorSound.state);
			// Both events are stopped as soon as Enter reports the player in the second-floor
			// hallway.
			Enter(MQZoneManager.Zone.F2_Hallway);
			Assert.Equal(PLAYBACK_STATE.STOPPED, roomSound.state);
			Assert.Equal(PLAYBACK_STATE.STOPPED, floorSound.state);
		}
	}
}
