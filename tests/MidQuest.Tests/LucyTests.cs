/*
 * Plays the booted game and checks the ghost Lucy, the player's faint and the seat pose, driving
 * time through Host.Run, Frames and RunUntil after each test's Play(). Lucy() moves the one shared
 * MQLucyManager next to the player and turns on only the named behaviours, so each test chooses
 * whether head spin, faint, lunge or effect is in play. LucyThrew reads Host.log for exceptions
 * raised in Lucy's classes, and Trail records every position its object takes, for checks on paths
 * the faint passes through but does not end on. Seat() builds a pose beside the player and puts
 * him in it for the two pose tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zone = MQZoneManager.Zone;

namespace MidQuest.Tests
{
	// Lucy, the faint that brings the player round in the house (or ends the demo), the pose.
	public class LucyTests : World
	{
		/// <summary>
		/// Records the object's world position once per frame in LateUpdate, after the frame's
		/// movement, so a test can later ask whether the object ever passed a point.
		/// </summary>
		public class Trail : MonoBehaviour
		{
			public readonly List<Vector3> seen = new List<Vector3>();
			void LateUpdate() { seen.Add(transform.position); }
		}

		// Lucy placed by the player (facing him: she looks along +Z), made Standing with the given behaviours on.
		static MQLucyManager Lucy(Vector3 offset, params string[] switches)
		{
			// Lucy is the scene's single manager instance, so every test moves and reconfigures
			// the same object.
			MQLucyManager lucy = MQLucyManager.instance;
			lucy.transform.position = MQPlayer.instance.transform.position + offset;
			// Each name is a behaviour switch turned on through Set before her state becomes
			// Standing, so the behaviours are already on when she changes state.
			foreach (string name in switches) Set(lucy, name, true);
			lucy.activeState = MQLucyState.Standing;
			return lucy;
		}

		/// <summary>
		/// The main camera stands for the player's eyes: her head turns toward it, and in the lunge
		/// she is parented to it.
		/// </summary>
		static Transform Eyes { get { return Camera.main.transform; } }

		static bool LucyThrew()
		{
			// Only logged exceptions whose text names an MQLucy class count, so errors elsewhere
			// in the scene do not fail these checks.
			return Host.log.Any(line => line.StartsWith("Exception") && line.Contains("MQLucy"));
		}

		[Fact]
		public void LucyTurnsHerHeadToThePlayerInReachAndSightWatchesAndHeFaintsAtTheLimit()
		{
			Play();
			// Two metres from the player on -Z, so looking along +Z she faces him; lunge is off,
			// so the faint must come from watching alone.
			MQLucyManager lucy = Lucy(new Vector3(0f, 0f, -2f), "_enableHeadSpin", "_enableFaint");
			// With a 1.5 s limit, the first 0.5 s is enough for her to find and watch the player
			// but not for him to faint.
			lucy.timeLimitBeforeFaint = 1.5f;
			Host.Run(0.5f);
			MQLucyHeadSpinBehaviour head = lucy.lucyHead.GetComponent<MQLucyHeadSpinBehaviour>();
			Assert.Equal(MQHeadSpinState.WatchingPlayer, head.activeState);
			Assert.Equal(MQLucyState.Watching, lucy.activeState);
			// Her head's forward must point at the camera to within one degree.
			Assert.InRange(Vector3.Angle(head.transform.forward, Eyes.position - head.transform.position), 0f, 1f);
			Assert.Equal(PlayerFaintState.Conscious, MQPlayerFaint.instance.activeState);
			// a look at something with nothing to see does not blind her to the player
			MQLineOfSight sight = head.GetComponent<MQLineOfSight>();
			// Make("Mark") gives a bare object; checking the player right after shows that a
			// failed look leaves her sight of him intact.
			Assert.False(sight.CanSee(Make("Mark")));
			Assert.True(sight.CanSee(MQPlayer.instance.gameObject));

			// 0.5 + 1.5 s passes the 1.5 s limit counted from when she began watching, which was
			// within the first 0.5 s.
			Host.Run(1.5f);
			Assert.Equal(PlayerFaintState.Fainting, MQPlayerFaint.instance.activeState);
			// she did not lunge: coming round leaves her where she stood
			Vector3 stood = lucy.transform.position;
			Transform parent = lucy.transform.parent;
			// Waits through the whole faint, with no time limit given, until he is conscious
			// again.
			RunUntil(() => MQPlayerFaint.instance.activeState == PlayerFaintState.Conscious);
			Assert.Equal(stood, lucy.transform.position);
			Assert.Equal(parent, lucy.transform.parent);
			Assert.False(LucyThrew());
		}

		[Fact]
		public void LucyTurnsToThePlayerLungesAndBlacksHimOut()
		{
			Play();
			// Her home position is read before Lucy() moves her, because after the blackout she is
			// expected back there.
			Vector3 home = MQLucyManager.instance.transform.position;
			MQLucyManager lucy = Lucy(new Vector3(1f, 0f, -2.5f), "_enableHeadSpin", "_enableLunge");
			RunUntil(() => lucy.activeState == MQLucyState.Lunging, 3f);
			// She stands at (1, 0, -2.5) from the player, so facing him means looking along (-1,
			// 0, 2.5), a yaw of atan2(-1, 2.5) ≈ -21.8°; DeltaAngle copes with eulerAngles
			// reporting it as 338.2°.
			Assert.InRange(Mathf.DeltaAngle(lucy.transform.eulerAngles.y, -21.8f), -1f, 1f);

			RunUntil(() => MQPlayerFaint.instance.activeState == PlayerFaintState.Fainting, 2f);
			// 0.3 s into the faint she is carried by the camera, with her head about a metre (0.9
			// to 1.1) from it.
			Host.Run(0.3f);
			Assert.Equal(Eyes, lucy.transform.parent);
			Assert.InRange((Eyes.position - lucy.lucyHead.transform.position).magnitude, 0.9f, 1.1f);

			// One frame after Fainted she is expected back home and under the "Game Scene" object
			// rather than the camera.
			RunUntil(() => MQPlayerFaint.instance.activeState == PlayerFaintState.Fainted);
			Frames(1);
			Assert.Equal(home, lucy.transform.position);
			Assert.Equal("Game Scene", lucy.transform.parent.name);
		}

		[Fact]
		public void LucysEffectsRampWithHerIntensityAndResetWhenSheLooksAway()
		{
			Play();
			MQLucyManager lucy = Lucy(new Vector3(0f, 0f, -2f), "_enableHeadSpin", "_enableEffect");
			// Without the eye-contact requirement the effects follow her watching state alone.
			lucy.requireEyeContact = false;
			Host.Run(0.5f);
			MQProxyBehaviour[] effects = lucy.GetComponents<MQProxyBehaviour>();
			// Four proxy behaviours are expected on her, and every one of them is checked at each
			// step.
			Assert.Equal(4, effects.Length);
			// At 0.5 s every effect is partway up and at 1 s fully on, so the ramp ends somewhere
			// between the two.
			Assert.All(effects, e => Assert.InRange(e.intensity, 0.05f, 0.95f));
			Host.Run(0.5f);
			Assert.All(effects, e => Assert.Equal(1f, e.intensity));

			// Four metres to the side takes the player out of her reach; within 1.5 s she is back
			// to Standing and every effect is at zero.
			MQPlayer.instance.transform.position = lucy.transform.position + new Vector3(4f, 0f, 0f);
			Host.Run(1.5f);
			Assert.Equal(MQLucyState.Standing, lucy.activeState);
			Assert.All(effects, e => Assert.Equal(0f, e.intensity));
		}

		[Fact]
		public void TheGuideMovesLucyToTheNearestNodeInSightOfThePlayerWhenHeChangesZone()
		{
			Play();
			// MQStateVisibility is added so the guide's showing of her can be checked at the end.
			GameObject lucy = MQLucyManager.instance.gameObject;
			lucy.AddComponent<MQStateVisibility>();
			GameObject near = Make("Near", null, new Vector3(-4.61f, 5.4f, -8.15f));
			GameObject far = Make("Far", null, new Vector3(-9.61f, 5.4f, -5.15f));
			GameObject hall = Make("Hall", null, new Vector3(-13.61f, 5.4f, -8.15f));
			// The tags mark the nodes for the guide: Near and Far as room nodes, Hall as a hallway
			// node.
			near.tag = far.tag = "Lucy Position Node/Room";
			hall.tag = "Lucy Position Node/Hallway";
			// From where the player will stand at x = -6.61, Near is 2 m away but behind this wall
			// at x = -5.61, Far is about 4.24 m away and in sight, and Hall 7 m away.
			Make("Wall", null, new Vector3(-5.61f, 5.4f, -8.15f)).AddComponent<BoxCollider>().size = new Vector3(0.2f, 3f, 1f);
			MQLucyPlayerGuideBehaviour guide = Make("Guide").AddComponent<MQLucyPlayerGuideBehaviour>();
			guide._Lucy = lucy;
			// The guide's target zone is set through Set; two frames let the guide run before the
			// player moves.
			Set(guide, "_target", Zone.F3_Study);
			Frames(2);

			// At x = -6.61 he is in the living room; the wall hides Near, so the nearest node in
			// sight is Far.
			MQPlayer.instance.transform.position = new Vector3(-6.61f, 5.4f, -8.15f);
			Frames(3);
			Assert.Equal(Zone.F1_LivingRoom, MQZoneManager.instance.currentZone);
			Assert.Equal(far.transform.position, lucy.transform.position);

			// in the hallway the same node is nearest: she is shown there again
			MQPlayer.instance.transform.position = new Vector3(-13f, 5.4f, -4.5f);
			// From (-13, -4.5) Far is about 3.45 m away, Hall about 3.70 m and Near about 9.15 m.
			Frames(3);
			Assert.Equal(Zone.F1_Hallway, MQZoneManager.instance.currentZone);
			Assert.Equal(far.transform.position, lucy.transform.position);
			Assert.True(lucy.GetComponent<MQStateVisibility>().IsVisible());
		}

		[Fact]
		public void GhostlyVisualFadesTheCameraEffectsOnPulsesAndFadesThemOff()
		{
			Play();
			// The check after the 1 s entry allows 0.7 to 0.9, that is _sepiaIntensity 0.8 plus or
			// minus _sepiaRange 0.1; the pulse speed makes the value move between readings.
			MQGhostlyVisual ghost = Make("Ghost").AddComponent<MQGhostlyVisual>();
			ghost._entryDuration = 1f;
			ghost._sepiaIntensity = 0.8f;
			ghost._sepiaRange = 0.1f;
			ghost._pulseSpeed = 2f;
			Frames(1);
			MQAlphaSepiaEffect sepia = Eyes.GetComponent<MQAlphaSepiaEffect>();
			// The camera's sepia effect starts disabled and is turned on by turnOnVisuals.
			Assert.False(sepia.enabled);

			ghost.turnOnVisuals();
			Host.Run(1f);
			Assert.True(sepia.enabled && ghost.effectIsActive);
			Assert.InRange(sepia.intensity, 0.7f, 0.9f);
			// Half a second later the pulse must have moved the intensity away from this reading.
			float pulse = sepia.intensity;
			Host.Run(0.5f);
			Assert.NotEqual(pulse, sepia.intensity);

			// One second after turnOffVisuals the effect is reported inactive and the intensity is
			// back to exactly zero.
			ghost.turnOffVisuals();
			Host.Run(1f);
			Assert.False(ghost.effectIsActive);
			Assert.Equal(0f, sepia.intensity);
		}

		[Fact]
		public void APassOutDropsThePhoneFallsFadesAndWakesInTheHouseWithMovingInStarted()
		{
			MQGameManager game = Play();
			TTSubScene demo = game.LoadStoryScene("Demo");
			// The living room is put in 1958 so the reset after waking shows: afterwards only the
			// darkroom is expected in the past.
			MQZoneManager.instance.GetZoneComponent(Zone.F1_LivingRoom).activeState = MQZoneManager.TimePeriod.Past1958;
			// A proxy audio source that should be muted during the faint and unmuted after it.
			MQProxyBehaviourAudio audio = Make("Proxy").AddComponent<MQProxyBehaviourAudio>();
			MQPlayerFaint faint = MQPlayerFaint.instance;
			// Trail watches the faint object, and the last faint node's position is read up front,
			// because the faint must pass through that node before he wakes elsewhere.
			Trail trail = faint.gameObject.AddComponent<Trail>();
			Vector3 lastNode = faint._nodes.Last().transform.position;
			Host.Run(1f);
			Assert.True(demo.HasLoaded());

			// Two frames into the blackout the phone is put away, the proxy muted and the movement
			// script off.
			faint.triggerBlackout();
			Frames(2);
			Assert.Equal(PlayerFaintState.Fainting, faint.activeState);
			Assert.Equal(PocketObjectState.Placed, MQPocketObject.instance.activeState);
			Assert.True(audio.mute);
			Assert.False(faint.GetComponentInChildren<TTMoveScript>().enabled);

			// MovingIn appears while the screen is held black, and by then the trail must have
			// come within 1 cm of the last node.
			RunUntil(() => GameObject.Find("MovingIn") != null);
			Assert.Equal(FadeToBlackState.On, MQFadeToBlack.instance.activeState);
			Assert.Contains(trail.seen, p => (p - lastNode).magnitude < 0.01f);
			// A two-frame storyboard under MovingIn, set to frame 0; coming round is expected to
			// move it on to frame 1.
			MQSBFrameController story = Make("Story", GameObject.Find("MovingIn").transform).AddComponent<MQSBFrameController>();
			Set(story, "_frames", new List<MQSBFrame> { new MQSBFrame(), new MQSBFrame() });
			Set(story, "_currentFrame", 0);

			RunUntil(() => faint.activeState == PlayerFaintState.Conscious);
			Assert.Equal(1, story.GetCurrentFrameIndex());
			Assert.False(demo.HasLoaded());
			// Every zone returns to modern day except the darkroom, which is in 1958, including
			// the living room set to 1958 above.
			Assert.All(MQZoneManager.instance.GetAllZoneComponents(), z => Assert.Equal(z._zone == Zone.F3_Darkroom ? MQZoneManager.TimePeriod.Past1958 : MQZoneManager.TimePeriod.ModernDay, z.activeState));
			Assert.False(Eyes.GetComponent<MQFaintEffect>().enabled);
			Assert.False(Eyes.GetComponent<ColorCorrectionCurves>().enabled);
			Assert.False(MQLucyManager.instance.gameObject.activeSelf);
			Assert.False(audio.mute);
			Assert.True(faint.GetComponentInChildren<TTMoveScript>().enabled);
			Assert.False(LucyThrew());
		}

		[Fact]
		public void AtTheEndOfTheDemoAPassOutOpensTheEndScreenWhoseButtonsQuitAndRestart()
		{
			MQGameManager game = Play();
			// With this flag the next pass-out ends the demo rather than waking the player in the
			// house.
			game.endDemoOnNextPassOut = true;
			MQPlayerFaint.instance.triggerBlackout();
			RunUntil(() => game.uiManager.currentMenuID == "DemoEndScreen");
			// The end screen opens with its restart button selected.
			Assert.Equal("restartButton", EventSystem.current.currentSelectedGameObject.name);

			// Down moves the selection to the quit button, and Return on it asks the host to quit.
			Press(KeyCode.DownArrow);
			Press(KeyCode.Return);
			Assert.True(Host.quitRequested);

			// Up goes back to restart; Return reloads, so two frames later a new manager instance
			// exists and it reaches the main menu.
			Press(KeyCode.UpArrow);
			Press(KeyCode.Return);
			Frames(2);
			Assert.NotSame(game, MQGameManager.instance);
			RunUntil(() => MQGameManager.instance.uiManager.currentMenuID == "MainMenu");
		}

		// A seat beside the player, its pose half a metre above it and its exit where the player stands; the player sits down.
		static MQPlayerPose Seat()
		{
			Vector3 at = MQPlayer.instance.transform.position;
			GameObject seat = Make("Seat", null, at + new Vector3(1f, 0.2f, 0f));
			MQPlayerPose pose = seat.AddComponent<MQPlayerPose>();
			pose._poseTransform = Make("Pose", seat.transform, seat.transform.position + new Vector3(0f, 0.5f, 0f)).transform;
			pose._poseExitTransform = Make("Exit", seat.transform, at).transform;
			// One frame passes for the new pose component before it is put into Posing.
			Frames(1);
			pose.activeState = PlayerPoseState.Posing;
			return pose;
		}

		[Fact]
		public void APoseMovesTheHeadTakesControlAndWalkingAwayFromTheExitEndsIt()
		{
			Play();
			GameObject player = MQPlayer.instance.gameObject;
			Transform head = GameObject.Find("Player/Head").transform;
			TTMoveScript move = player.GetComponentInChildren<TTMoveScript>();
			MQPlayerPose pose = Seat();
			// Half a second in, the head is detached from the player and control is taken away; by
			// 1.1 s it has reached the pose point and control is handed back.
			Host.Run(0.5f);
			Assert.Null(head.parent);
			Assert.False(move.playerControlEnabled);
			Host.Run(0.6f);
			Assert.Equal(pose._poseTransform.position, head.position);
			Assert.True(move.playerControlEnabled);

			// Holding S walks him back until his distance from the exit reaches _unposeDistance,
			// which ends the pose; the 3 s bound fails the test if it never does.
			Input.Hold(KeyCode.S, true);
			RunUntil(() => pose.activeState == PlayerPoseState.NotPosing, 3f);
			Input.Hold(KeyCode.S, false);
			Assert.True((player.transform.position - pose._poseExitTransform.position).magnitude >= pose._unposeDistance);
			// After 0.6 s the head is back under the player at local (0, 0.7, 0), to within a
			// millimetre.
			Host.Run(0.6f);
			Assert.Equal(player.transform, head.parent);
			Assert.InRange((head.localPosition - new Vector3(0f, 0.7f, 0f)).magnitude, 0f, 0.001f);

			// a pose with no exit ends when the player walks away from where he sat down
			pose._poseExitTransform = null;
			// 1.1 s lets the head reach the pose again before he walks off.
			pose.activeState = PlayerPoseState.Posing;
			Host.Run(1.1f);
			Input.Hold(KeyCode.S, true);
			RunUntil(() => pose.activeState == PlayerPoseState.NotPosing, 3f);
			Input.Hold(KeyCode.S, false);
		}

		[Fact]
		public void TheRightButtonCancelsAPose()
		{
			Play();
			Transform head = GameObject.Find("Player/Head").transform;
			MQPlayerPose pose = Seat();
			Host.Run(1.1f);

			// The right mouse button ends the pose in the same step, with the head already back
			// under the player.
			Press(KeyCode.Mouse1);
			Assert.Equal(PlayerPoseState.NotPosing, pose.activeState);
			Assert.Equal(MQPlayer.instance.transform, head.parent);
		}
	}
}
