/*
 * Checks each MQStateTrigger kind against an MQStateTriggered target in the booted game. Each
 * trigger is built inside Host.Build through Trigger, which fills the trigger's private key, value
 * and toggle lists with one entry each. Tests then look, press Space, walk, re-parent, change
 * observed states or run time, and check the target's activeState or the states a Listener heard.
 * Look turns the player's head, and with the placements at InView it decides whether the box is in
 * reach.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace MidQuest.Tests
{
	// The state triggers, each firing an MQStateTriggered target in the booted game.
	public class TriggerTests : World
	{
		static readonly Vector3 Spawn = new Vector3(-16.61f, 4.4f, -8.15f);
		/// <summary>
		/// Used as given: boxes go at InView or at offsets from Spawn. Look(79.7f) turns the head
		/// to the InView box, and Look(260f) turns it away.
		/// </summary>
		static readonly Vector3 InView = Spawn + new Vector3(1.2f, 1.37f, 0.22f);

		// Built inside a scene build (Host.Build), so the trigger loads its targets in Awake as it would in a scene.
		static T Trigger<T>(GameObject on, MQStateTriggered target, TriggeredState newState, int toggle = -1) where T : MQStateTrigger
		{
			T trigger = on.AddComponent<T>();
			trigger._targetObject = target.gameObject;
			Set(trigger, "_triggerToStatesKeys", new List<string> { typeof(MQStateTriggered).ToString() });
			Set(trigger, "_triggerToStatesValues", new List<int> { (int)newState });
			Set(trigger, "_triggerToStatesToggleValues", new List<int> { toggle });
			return trigger;
		}

		static GameObject Box(string name, Vector3 position, float size)
		{
			GameObject go = Make(name, null, position);
			go.AddComponent<BoxCollider>().size = new Vector3(size, size, size);
			return go;
		}

		static Listener Hear(MQStateTriggered target)
		{
			// Registers for every state, so the target's starting NotTriggered is heard too unless
			// the list is cleared.
			Listener listener = Make("Listener").AddComponent<Listener>();
			target.RegisterAllObserver(listener.Hear<TriggeredState>);
			return listener;
		}

		static void Look(float yaw)
		{
			// Pitch 15 with the given yaw; two frames let the hover and reach checks update.
			MQPlayer.instance.head.transform.localEulerAngles = new Vector3(15f, yaw, 0f);
			Frames(2);
		}

		[Fact]
		public void InteractFiresOnlyInReachTogglesAndASingleUseTriggerFiresOnce()
		{
			Play();
			MQStateTriggerInteract trigger = null;
			MQTransformActionRotate lever = null;
			MQStateTriggered target = null;
			Host.Build(() =>
			{
				target = Make("Target").AddComponent<MQStateTriggered>();
				trigger = Trigger<MQStateTriggerInteract>(Box("Button", InView, 0.3f), target, TriggeredState.Triggered, (int)TriggeredState.NotTriggered);
				lever = Make("Lever").AddComponent<MQTransformActionRotate>();
				lever._z = true;
				trigger._runActionOnTrigger = lever;
			});
			Frames(1);

			// Looking away, Space does nothing.
			Look(260f);
			Press(KeyCode.Space);
			Assert.Equal(TriggeredState.NotTriggered, target.activeState);
			// Facing the button, Space sets Triggered and starts the lever's rotation. After 1.5
			// seconds the lever is at 90 degrees on Z.
			Look(79.7f);
			Press(KeyCode.Space);
			Assert.Equal(TriggeredState.Triggered, target.activeState);
			Assert.True(lever.isRotating);
			Host.Run(1.5f);
			Assert.Equal(90f, lever.transform.localEulerAngles.z, 1);
			// The target is already Triggered, so this press sets the toggle state, NotTriggered.
			Press(KeyCode.Space);
			Assert.Equal(TriggeredState.NotTriggered, target.activeState);

			// A single-use press still fires, then disables the trigger and its
			// MQHoverableBehaviour, so the next press changes nothing.
			trigger._SingleUse = true;
			Press(KeyCode.Space);
			Assert.Equal(TriggeredState.Triggered, target.activeState);
			Assert.False(trigger.enabled);
			Assert.False(trigger.GetComponent<MQHoverableBehaviour>().enabled);
			Press(KeyCode.Space);
			Assert.Equal(TriggeredState.Triggered, target.activeState);
		}

		[Fact]
		public void AColliderTriggerFiresWhenThePlayersControllerEntersIt()
		{
			Play();
			MQStateTriggered target = null;
			GameObject crate = null;
			Host.Build(() =>
			{
				target = Make("Target").AddComponent<MQStateTriggered>();
				GameObject zone = Box("Zone", Spawn + new Vector3(1.5f, 1f, 0f), 1f);
				zone.GetComponent<BoxCollider>().isTrigger = true;
				Trigger<MQStateTriggerCollider>(zone, target, TriggeredState.Triggered);
				crate = Box("Crate", Spawn + new Vector3(1.5f, 3f, 0f), 0.3f);
			});
			Frames(2);

			// A crate moved into the zone does not fire it, so the zone needs the player's
			// controller.
			crate.transform.position = Spawn + new Vector3(1.5f, 1f, 0f);
			Frames(3);
			Assert.Equal(TriggeredState.NotTriggered, target.activeState);
			// Holding W walks the player into the zone, and RunUntil waits up to 3 seconds for
			// Triggered.
			Input.Hold(KeyCode.W, true);
			RunUntil(() => target.activeState == TriggeredState.Triggered, 3f);
		}

		[Fact]
		public void AHoverTriggerFiresWhenItsObjectComesInReach()
		{
			Play();
			Look(260f);
			MQStateTriggered target = null;
			Host.Build(() =>
			{
				target = Make("Target").AddComponent<MQStateTriggered>();
				GameObject picture = Box("Picture", InView, 0.3f);
				picture.AddComponent<MQHoverableBehaviour>();
				Trigger<MQStateTriggerHover>(picture, target, TriggeredState.Triggered)._triggerGameObject = picture;
			});
			Listener listener = Hear(target);
			Frames(2);
			Assert.Equal(TriggeredState.NotTriggered, target.activeState);

			// Hovering the picture fires Triggered. Turning away afterwards adds nothing, so only
			// the starting NotTriggered and one Triggered are heard.
			Look(79.7f);
			Look(260f);
			Assert.Equal(new object[] { TriggeredState.NotTriggered, TriggeredState.Triggered }, listener.heard);
		}

		[Fact]
		public void AnObserverTriggerFiresWhenAllOrAnyOfItsObservedStatesMatch()
		{
			Play();
			GameObject watched = null;
			MQStateTriggered all = null, any = null;
			MQStateTriggerObserver anyObserver = null;
			Host.Build(() =>
			{
				watched = Make("Watched");
				watched.AddComponent<MQStateTriggered>();
				watched.AddComponent<MQStateLockChecked>();
				all = Make("All").AddComponent<MQStateTriggered>();
				any = Make("Any").AddComponent<MQStateTriggered>();
				foreach (MQStateTriggered target in new[] { all, any })
				{
					MQStateTriggerObserver observer = Trigger<MQStateTriggerObserver>(Make("Observer"), target, TriggeredState.Triggered);
					observer._observeObject = watched;
					observer._observeLogic = target == all ? MQStateTriggerObserverLogic.TriggerWhenAllMatch : MQStateTriggerObserverLogic.TriggerWhenAnyMatch;
					Set(observer, "_observeStatesKeys", new List<string> { typeof(MQStateTriggered).ToString(), typeof(MQStateLockChecked).ToString() });
					Set(observer, "_observeStatesValues", new List<int> { (int)TriggeredState.Triggered, (int)LockCheckedState.Checked });
					if (target == any) anyObserver = observer;
				}
			});
			Frames(2);

			// Only the MQStateTriggered part matches, which is enough for any but not for all.
			watched.GetComponent<MQStateTriggered>().activeState = TriggeredState.Triggered;
			Assert.Equal(TriggeredState.Triggered, any.activeState);
			Assert.Equal(TriggeredState.NotTriggered, all.activeState);
			// With LockChecked now Checked as well, both observed states match and all fires.
			watched.GetComponent<MQStateLockChecked>().activeState = LockCheckedState.Checked;
			Assert.Equal(TriggeredState.Triggered, all.activeState);

			// set during play: an observed machine takes its new state and a new machine is observed
			MQStateTriggered other = Make("Other").AddComponent<MQStateTriggered>();
			// SetObserveTrigger changes the expected state of a machine already observed, and with
			// a new machine, other, starts observing it. Once any is reset, other turning
			// Triggered fires it.
			anyObserver.SetObserveTrigger(watched.GetComponent<MQStateTriggered>(), (int)TriggeredState.NotTriggered);
			anyObserver.SetObserveTrigger(watched.GetComponent<MQStateLockChecked>(), -1);
			anyObserver.SetObserveTrigger(other, (int)TriggeredState.Triggered);
			any.activeState = TriggeredState.NotTriggered;
			other.activeState = TriggeredState.Triggered;
			Assert.Equal(TriggeredState.Triggered, any.activeState);
		}

		[Fact]
		public void AParentTriggerFiresWhenItsObjectIsPutUnderItsParent()
		{
			Play();
			MQStateTriggered target = null;
			MQStateTriggerParent trigger = null;
			GameObject book = null, shelf = null, table = null;
			Host.Build(() =>
			{
				target = Make("Target").AddComponent<MQStateTriggered>();
				shelf = Make("Shelf");
				table = Make("Table");
				book = Make("Book");
				trigger = Trigger<MQStateTriggerParent>(book, target, TriggeredState.Triggered);
				trigger._parent = shelf.transform;
			});
			Frames(1);

			// Re-parenting under the table does nothing; only _parent, the shelf, fires the
			// trigger.
			book.transform.SetParent(table.transform);
			Assert.Equal(TriggeredState.NotTriggered, target.activeState);
			book.transform.SetParent(shelf.transform);
			Assert.Equal(TriggeredState.Triggered, target.activeState);

			// set during play: a new state for a loaded target replaces it, and no state removes it
			trigger.SetTriggerTarget(target, (int)TriggeredState.NotTriggered);
			book.transform.SetParent(table.transform);
			book.transform.SetParent(shelf.transform);
			Assert.Equal(TriggeredState.NotTriggered, target.activeState);
			// With no state the target is removed, so re-parenting leaves the Triggered set by
			// hand.
			trigger.SetTriggerTarget(target);
			target.activeState = TriggeredState.Triggered;
			book.transform.SetParent(table.transform);
			book.transform.SetParent(shelf.transform);
			Assert.Equal(TriggeredState.Triggered, target.activeState);
		}

		[Fact]
		public void ATimedTriggerFiresEveryIntervalAsManyTimesAsItRepeats()
		{
			Play();
			MQStateTriggered target = null;
			MQStateTriggerTimed timer = null;
			Host.Build(() =>
			{
				target = Make("Target").AddComponent<MQStateTriggered>();
				timer = Trigger<MQStateTriggerTimed>(Make("Timer"), target, TriggeredState.Triggered, (int)TriggeredState.NotTriggered);
				timer._timeToTrigger = 1f;
				timer._repeat = 2;
			});
			Listener listener = Hear(target);
			Frames(1);
			// Clearing drops the starting NotTriggered heard at registration.
			listener.heard.Clear();

			// 0.9 seconds is short of the 1 second _timeToTrigger; 0.2 more fires it.
			Host.Run(0.9f);
			Assert.Empty(listener.heard);
			Host.Run(0.2f);
			Assert.Equal(new object[] { TriggeredState.Triggered }, listener.heard);
			// With _repeat at 2, three changes are heard in all. The second one toggles back to
			// NotTriggered, and the trigger then disables itself.
			Host.Run(5f);
			Assert.Equal(new object[] { TriggeredState.Triggered, TriggeredState.NotTriggered, TriggeredState.Triggered }, listener.heard);
			Assert.False(timer.enabled);
		}

		[Fact]
		public void AZoneTriggerFiresWhenThePlayerEntersItsZone()
		{
			Play();
			MQStateTriggered target = null;
			MQStateTriggerZone trigger = null;
			Host.Build(() =>
			{
				target = Make("Target").AddComponent<MQStateTriggered>();
				trigger = Trigger<MQStateTriggerZone>(Make("Living Room Trigger"), target, TriggeredState.Triggered, (int)TriggeredState.NotTriggered);
				trigger._zone = MQZoneManager.Zone.F1_LivingRoom;
			});
			Frames(1);
			Transform player = MQPlayer.instance.transform;

			// Ten units along X takes the player from the hallway into the living room, which
			// fires Triggered.
			player.position += new Vector3(10f, 0f, 0f);
			RunUntil(() => MQZoneManager.instance.currentZone == MQZoneManager.Zone.F1_LivingRoom, 2f);
			Assert.Equal(TriggeredState.Triggered, target.activeState);
			// Going back to the hallway leaves the target as it is.
			player.position -= new Vector3(10f, 0f, 0f);
			RunUntil(() => MQZoneManager.instance.currentZone == MQZoneManager.Zone.F1_Hallway, 2f);
			Assert.Equal(TriggeredState.Triggered, target.activeState);

			// a disabled trigger does not fire; enabled again, it does
			trigger.enabled = false;
			player.position += new Vector3(10f, 0f, 0f);
			RunUntil(() => MQZoneManager.instance.currentZone == MQZoneManager.Zone.F1_LivingRoom, 2f);
			Assert.Equal(TriggeredState.Triggered, target.activeState);
			trigger.enabled = true;
			player.position -= new Vector3(10f, 0f, 0f);
			RunUntil(() => MQZoneManager.instance.currentZone == MQZoneManager.Zone.F1_Hallway, 2f);
			// Re-enabled, the trigger fires on the next entry. The target is already Triggered, so
			// it toggles to NotTriggered.
			player.position += new Vector3(10f, 0f, 0f);
			RunUntil(() => MQZoneManager.instance.currentZone == MQZoneManager.Zone.F1_LivingRoom, 2f);
			Assert.Equal(TriggeredState.NotTriggered, target.activeState);
		}
	}
}
