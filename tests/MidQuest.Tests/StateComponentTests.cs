/*
 * Checks the state components one at a time in the test world. Each test builds objects with Make
 * and lets a frame or more run so the components start. It then sets activeState, or calls a
 * method, and checks the effect on layers, active flags, the rigidbody, the animator or the
 * on-screen state. Viewer and Seen provide what the view-dependent checks read: a main camera
 * looking along +Z from the origin, a player with a CharacterController, and a BoxCollider on the
 * watched object. Changes marked unseen wait while the object is in view, so those tests turn the
 * camera or the player's view away and run more frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace MidQuest.Tests
{
	public class StateComponentTests : World
	{
		// The main camera at the origin looking along +Z, with the player (whose collider the unseen checks read) beside it.
		static Camera Viewer()
		{
			GameObject eyes = Make("Eyes");
			eyes.tag = "MainCamera";
			Camera camera = eyes.AddComponent<Camera>();
			// At (0, -1, 0) the player stays off the +Z line, where the tests put the watched
			// objects at z = 3.
			GameObject player = Make("Player", null, new Vector3(0f, -1f, 0f));
			player.AddComponent<CharacterController>();
			player.AddComponent<MQPlayer>();
			return camera;
		}

		/// <summary>
		/// Makes a named object at a position and gives it a BoxCollider. Unseen state changes need
		/// one; without it they log an error, as the last test shows.
		/// </summary>
		static GameObject Seen(string name, Vector3 position)
		{
			GameObject go = Make(name, null, position);
			go.AddComponent<BoxCollider>();
			return go;
		}

		[Fact]
		public void VisibilityPutsTheObjectAndItsChildrenOnTheInvisibleLayerAndBackWaitingUntilUnseen()
		{
			Camera camera = Viewer();
			GameObject vase = Seen("Vase", new Vector3(0f, 0f, 3f));
			GameObject flower = Make("Flower", vase.transform, vase.transform.position);
			MQStateVisibility visibility = vase.AddComponent<MQStateVisibility>();
			// One frame lets the component start before any state is set.
			Frames(1);
			int invisible = LayerMask.NameToLayer("Invisible");

			// With _changesAreUnseen left off, setting activeState applies in the same call, so
			// both the object and its child are on the Invisible layer before any frame runs.
			visibility.activeState = VisibilityState.Invisible;
			Assert.Equal(invisible, vase.layer);
			Assert.Equal(invisible, flower.layer);
			visibility.SetVisible(true);
			// SetVisible(true) puts both back on layer 0, Unity's Default layer.
			Assert.Equal(0, vase.layer);
			Assert.Equal(0, flower.layer);

			// With unseen changes on, the vase at z = 3 stays in front of the camera, so five
			// frames leave it on layer 0.
			visibility._changesAreUnseen = true;
			visibility.activeState = VisibilityState.Invisible;
			Frames(5);
			Assert.Equal(0, vase.layer);
			// Turning the camera 180 degrees about Y puts the vase behind it, and the waiting
			// change then reaches the vase and its child.
			camera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			Frames(5);
			Assert.Equal(invisible, vase.layer);
			Assert.Equal(invisible, flower.layer);
		}

		[Fact]
		public void EnabledTurnsItsObjectAndListedComponentsOffAndOn()
		{
			Viewer();
			GameObject lamp = Make("Lamp");
			MQStateEnabled enabled = lamp.AddComponent<MQStateEnabled>();
			Listener other = Make("Other").AddComponent<Listener>();
			enabled._Components.Add(other);
			Frames(1);

			// Disabled deactivates the component's own GameObject and also disables each component
			// listed in _Components, even one on another object. Enabled turns both back on.
			enabled.activeState = EnabledState.Disabled;
			Assert.False(lamp.activeSelf);
			Assert.False(other.enabled);
			enabled.activeState = EnabledState.Enabled;
			Assert.True(lamp.activeSelf);
			Assert.True(other.enabled);
		}

		[Fact]
		public void ApplyForcePushesItsRigidbodyOnceAndRests()
		{
			Viewer();
			GameObject ball = Make("Ball", null, new Vector3(5f, 0f, 0f));
			Rigidbody body = ball.AddComponent<Rigidbody>();
			// The body starts kinematic and without gravity. The component clears isKinematic when
			// it pushes, and with gravity off only the force and torque move the ball.
			body.isKinematic = true;
			body.useGravity = false;
			MQStateApplyForce push = ball.AddComponent<MQStateApplyForce>();
			push._force = new Vector3(0f, 0f, 100f);
			push._torque = new Vector3(0f, 10f, 0f);
			Frames(1);

			// Force is applied once, and the state is already back at NoForce when the assignment
			// returns.
			push.activeState = ApplyForceState.Force;
			Assert.Equal(ApplyForceState.NoForce, push.activeState);
			Assert.False(body.isKinematic);
			Frames(10);
			// A force of +100 on Z and a torque of +10 on Y act over ten frames; only the signs of
			// the results are checked.
			Assert.True(ball.transform.position.z > 0.1f);
			Assert.True(body.angularVelocity.y > 0f);
		}

		[Fact]
		public void RunAnimationSetsItsTriggerAndFinishesWhenTheAnimationSaysSo()
		{
			MQStateRunAnimation run = Make("Clock").AddComponent<MQStateRunAnimation>();
			run._animationTrigger = "Chime";
			// Left without _animationTrigger: the test expects the missing-clip warning in the log
			// and this component disabled.
			MQStateRunAnimation unnamed = Make("Mannequin").AddComponent<MQStateRunAnimation>();
			Frames(1);

			run.activeState = StateAnimation.Run;
			// The Animator fetched from the clock records each trigger set; the list holds only
			// "Chime".
			Assert.Equal(new[] { "Chime" }, run.GetComponent<Animator>().triggersSet);
			// AnimationFinished is the call that moves the state from Run to Finished.
			run.AnimationFinished();
			Assert.Equal(StateAnimation.Finished, run.activeState);
			Assert.Contains("Warning: No animation clip specified.", Host.log);
			Assert.False(unnamed.enabled);
		}

		[Fact]
		public void IsOnScreenFollowsTheCameraOnceSwitchedOn()
		{
			Camera camera = Viewer();
			MQStateIsOnScreen onScreen = Seen("Painting", new Vector3(0f, 0f, 3f)).AddComponent<MQStateIsOnScreen>();
			// Until it is switched on, the state stays StateOff even though the painting is
			// straight ahead.
			Frames(3);
			Assert.Equal(OnScreenState.StateOff, onScreen.activeState);

			// Setting any state other than StateOff starts the tracking. Starting from
			// IsOffScreen, the next frames correct it to IsOnScreen because the painting is in
			// view.
			onScreen.activeState = OnScreenState.IsOffScreen;
			Frames(3);
			Assert.Equal(OnScreenState.IsOnScreen, onScreen.activeState);
			// A 90 degree turn puts the painting to the side, out of view.
			camera.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			Frames(3);
			Assert.Equal(OnScreenState.IsOffScreen, onScreen.activeState);
			camera.transform.rotation = Quaternion.identity;
			Frames(3);
			Assert.Equal(OnScreenState.IsOnScreen, onScreen.activeState);
			// just off the edge: a safe zone below one counts it as on screen
			camera.transform.rotation = Quaternion.Euler(0f, 65f, 0f);
			Frames(3);
			Assert.Equal(OnScreenState.IsOffScreen, onScreen.activeState);
			// The camera stays at 65 degrees; only _safeZone changes, and 0.5 turns the same view
			// into on screen.
			onScreen._safeZone = 0.5f;
			Frames(3);
			Assert.Equal(OnScreenState.IsOnScreen, onScreen.activeState);
		}

		[Fact]
		public void UnseenTransformMovesItsObjectOnceThePlayerLooksAway()
		{
			// Play gives the booted game, with Camera.main, the mouse look and the player that
			// this test uses.
			Play();
			Transform eyes = Camera.main.transform;
			// Two units along the camera's forward, so the chair starts in view.
			GameObject chair = Seen("Chair", eyes.position + eyes.forward * 2f);
			MQStateVisibility visibility = chair.AddComponent<MQStateVisibility>();
			visibility._changesAreUnseen = true;
			MQUnseenTransform mover = chair.AddComponent<MQUnseenTransform>();
			Frames(2);
			Vector3 start = chair.transform.position;
			Vector3 target = start + new Vector3(0f, 30f, 0f);

			// Move takes position, rotation and scale. While the chair is seen, the mover stays
			// Pending and the chair does not move.
			mover.Move(target, Quaternion.Euler(0f, 45f, 0f), Vector3.one * 2f);
			Frames(10);
			Assert.Equal(MQUnseenTransformState.Pending, mover.activeState);
			Assert.Equal(start, chair.transform.position);

			// Turning the mouse-look yaw by 180 degrees takes the chair out of view. RunUntil
			// waits up to 5 seconds for the mover to become Inactive.
			TTMouseLook.instance.transform.localEulerAngles += new Vector3(0f, 180f, 0f);
			RunUntil(() => mover.activeState == MQUnseenTransformState.Inactive, 5f);
			// All three parts of the move are applied, and the chair's MQStateVisibility ends
			// Visible with the chair on layer 0.
			Assert.Equal(target, chair.transform.position);
			Assert.Equal(45f, chair.transform.eulerAngles.y, 1);
			Assert.Equal(Vector3.one * 2f, chair.transform.localScale);
			Assert.Equal(VisibilityState.Visible, visibility.activeState);
			Assert.Equal(0, chair.layer);

			// a second move while the first has hidden the chair still shows it again after
			visibility._changesAreUnseen = false;
			// With unseen changes off, both moves apply straight away. The second target wins, and
			// the chair still ends Visible.
			mover.Move(start, Quaternion.identity, Vector3.one);
			mover.Move(target, Quaternion.identity, Vector3.one);
			Frames(3);
			Assert.Equal(target, chair.transform.position);
			Assert.Equal(VisibilityState.Visible, visibility.activeState);
		}

		[Fact]
		public void AnUnseenStateWithoutAColliderLogsItsErrorAndStillChanges()
		{
			Viewer();
			MQStateTriggered bell = Make("Bell", null, new Vector3(0f, 0f, 3f)).AddComponent<MQStateTriggered>();
			bell._changesAreUnseen = true;
			// The missing collider is reported once the first frame has run, naming the object in
			// quotes.
			Frames(1);
			Assert.Contains(Host.log, l => l.StartsWith("Error: No Collider found on Game Object \"Bell\""));

			// Without a collider the unseen wait does not hold the change back, so two frames
			// later the state is Triggered.
			bell.activeState = TriggeredState.Triggered;
			Frames(2);
			Assert.Equal(TriggeredState.Triggered, bell.activeState);
		}
	}
}
