using System;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using MidQuest.Play;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace MidQuest.Tests
{
	// Doors, locks and the door helpers, met by the player in the booted game.
	public class DoorTests : World
	{
		const string DoorEvent = "event:/SFX/Player SFX/Hand Foley/Doors (standard)";

		// The floor under the player at the hallway's spawn; the player looks along +X (nearly) and 15° down.
		static readonly Vector3 Spawn = new Vector3(-16.61f, 4.4f, -8.15f);

		// Plays the sandbox with objects built into the game scene as it loads (so they hear HouseLoaded).
		static void PlayWith(Action build)
		{
			GameScene.Register(MQGameManager.Mode.Sandbox);
			SceneManager.LoadScene(0);
			// LoadScene only queues the load. A frame passes before the game scene loads and Build
			// adds to it.
			Frames(1);
			Host.Build(build);
			MQGameManager game = RunUntil(() => MQGameManager.instance.uiManager.currentMenuID == "MainMenu");
			game.StartGame();
			// A null menu id means no menu is open, so play has begun.
			RunUntil(() => game.uiManager.currentMenuID == null);
			Frames(1);
		}

		// A door hinged at its position, its leaf 1.5 m long along local -X, closed at yaw 90 (leaf towards +Z).
		static MQStateDoor MakeDoor(string name, Transform parent, Vector3 hinge, bool opensTowardsPlayer = false)
		{
			GameObject go = Make(name, parent, hinge);
			go.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
			BoxCollider leaf = go.AddComponent<BoxCollider>();
			// With its centre at -0.75, the 1.5 m leaf runs from the hinge to x = -1.5 locally,
			// and from the floor to 2.2 m up.
			leaf.center = new Vector3(-0.75f, 1.1f, 0f);
			leaf.size = new Vector3(1.5f, 2.2f, 0.05f);
			MQTransformActionRotate rotate = go.AddComponent<MQTransformActionRotate>();
			rotate._y = true;
			// Reversed, the door opens to yaw 0, towards the spawn; otherwise it opens to 180, as
			// the tests assert.
			rotate._reverseRotation = opensTowardsPlayer;
			MQStateDoor door = go.AddComponent<MQStateDoor>();
			go.AddComponent<MQStateDoorRotateBehaviour>();
			// These private fields are set by reflection, so the door starts Closed and unlocked.
			Set(door, "_activeState", DoorState.Closed);
			// MQStateLocked is not added here; the door is expected to carry one once the
			// components above are in place.
			Set(go.GetComponent<MQStateLocked>(), "_activeState", LockedState.Unlocked);
			door._doorYawClosed = 90f;
			door._frontZone = MQZoneManager.Zone.F1_Hallway;
			door._backZone = MQZoneManager.Zone.F1_LivingRoom;
			MQStateTriggerInteract trigger = go.AddComponent<MQStateTriggerInteract>();
			trigger._targetObject = go;
			// Keys and values pair by index: interacting sets the state machine named by
			// MQStateDoor's type to Interact.
			Set(trigger, "_triggerToStatesKeys", new List<string> { typeof(MQStateDoor).ToString() });
			Set(trigger, "_triggerToStatesValues", new List<int> { (int)DoorState.Interact });
			return door;
		}

		static void Look(float yaw)
		{
			// Pitch 15 keeps the spawn's downward look; only the yaw changes.
			MQPlayer.instance.head.transform.localEulerAngles = new Vector3(15f, yaw, 0f);
			Frames(2);
		}

		static float Yaw(Component c)
		{
			// This shifts the range to [-1, 359). A door just short of closed at 359.6 reads -0.4,
			// so comparing with 0 to one digit passes.
			return Mathf.Repeat(c.transform.localEulerAngles.y + 1f, 360f) - 1f;
		}

		static EventInstance DoorSound()
		{
			// Single needs exactly one door sound with a Type parameter; none, or two, throws.
			return RuntimeManager.instances.Single(i => i.path == DoorEvent && i.parameters.Any(p => p.name == "Type"));
		}

		static float Param(EventInstance sound, string name)
		{
			float value;
			sound.getParameterValue(name, out value);
			return value;
		}

		[Fact]
		public void InteractOpensADoorOutOfThePlayersWayAndClosesItAgain()
		{
			MQStateDoor door = null;
			// The hinge sits 1 m ahead and 0.5 m towards -Z. Opened at yaw 0, the 1.5 m leaf
			// points along -X back over the spawn, so opening must leave the player more than 1.5
			// m from the hinge.
			PlayWith(() => door = MakeDoor("Door", null, Spawn + new Vector3(1f, 0f, -0.5f), true));
			ParameterInstance livingRoom;
			RuntimeManager.CreateInstance("event:/Test").getParameter("Door State", out livingRoom);
			// This parameter follows the living room zone: above 0.9 once the door is opened,
			// below 0.1 once it is closed.
			MQZoneManager.instance.GetZoneComponent(MQZoneManager.Zone.F1_LivingRoom).RegisterAudioParam(livingRoom);
			Transform player = MQPlayer.instance.transform;
			MQHoverableBehaviour hover = door.GetComponent<MQHoverableBehaviour>();
			Assert.Equal(door.gameObject, MQInReach.instance.objectInReach);

			Press(KeyCode.Space);
			// State and hover text change on the press itself, before the swing runs.
			Assert.Equal(DoorState.Opening, door.activeState);
			Assert.Equal("Close", hover.hoverText);
			EventInstance sound = DoorSound();
			Assert.Equal(PLAYBACK_STATE.PLAYING, sound.state);
			// The door sound's State is 0.5 while opening and 0 while closing.
			Assert.Equal(0.5f, Param(sound, "State"));
			Host.Run(1.5f);
			Assert.Equal(DoorState.Opened, door.activeState);
			Assert.Equal(0f, Yaw(door), 1);
			Vector3 away = player.position - door.transform.position;
			Assert.True(new Vector2(away.x, away.z).magnitude > 1.5f, "player at " + away);
			Assert.True(livingRoom.value > 0.9f, "param " + livingRoom.value);

			// From the spot the player was pushed to, with yaw 180, the press below must reach the
			// open door.
			Look(180f);
			Press(KeyCode.Space);
			Assert.Equal(DoorState.Closing, door.activeState);
			Assert.Equal("Open", hover.hoverText);
			Assert.Equal(0f, Param(sound, "State"));
			// The same instance starts a second time; opening and closing share one sound.
			Assert.Equal(2, sound.startCount);
			// A press while closing is ignored.
			Press(KeyCode.Space);
			Assert.Equal(DoorState.Closing, door.activeState);
			Host.Run(1.5f);
			Assert.Equal(DoorState.Closed, door.activeState);
			Assert.Equal(90f, Yaw(door), 1);
			Assert.True(livingRoom.value < 0.1f, "param " + livingRoom.value);

			// Destroying the door releases its sound within one frame.
			UnityEngine.Object.Destroy(door.gameObject);
			Frames(1);
			Assert.True(sound.released);
		}

		static EventInstance LockedSound()
		{
			// State 0.95 marks the locked rattle, and Last takes the newest such instance.
			return RuntimeManager.instances.Last(i => i.path == DoorEvent && Param(i, "State") == 0.95f);
		}

		[Fact]
		public void ALockedDoorRattlesItsHandlesAndItsKeyAtTheKeyholeUnlocksAndOpensIt()
		{
			MQStateDoor door = null;
			GameObject key = null;
			PlayWith(() =>
			{
				Make("Door Manager").AddComponent<MQDoorManager>();
				door = MakeDoor("Living Room Door", Make("House - Doors").transform, Spawn + new Vector3(1f, 0f, -0.5f));
				door._name = MQDoorManager.Door.F1_LivingRoomA;
				// The handles and keyhole sit 1.3 m along +Z, near the free end of the 1.5 m leaf,
				// with the front and back handles 0.1 m either side.
				Make("Door_Handle_Front", door.transform, door.transform.position + new Vector3(0.1f, 1f, 1.3f));
				Make("Door_Handle_Back", door.transform, door.transform.position + new Vector3(-0.1f, 1f, 1.3f));
				Make("Keyhole", door.transform, door.transform.position + new Vector3(-0.05f, 0.9f, 1.3f));
				door.gameObject.AddComponent<MQStateDoorHandleSwing>();
				door.gameObject.AddComponent<MQStateLockChecked>();
				door.GetComponent<MQStateLocked>()._UpdateLockedText = true;
				key = Make("Key", null, Spawn + new Vector3(-3f, 0.5f, 0f));
				key.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.02f, 0.05f);
				key.AddComponent<MQPickupableBehaviour>();
				key.AddComponent<MQStateTriggerParent>();
			});
			MQStateLocked doorLock = door.GetComponent<MQStateLocked>();
			MQStateDoorHandleSwing handles = door.GetComponent<MQStateDoorHandleSwing>();
			Transform handle = door.transform.Find("Door_Handle_Front");
			MQHoverableBehaviour hover = door.GetComponent<MQHoverableBehaviour>();

			// LockDoor with a key returns the door it locked, and the hover text turns to Locked
			// at once.
			Assert.Same(door, MQDoorManager.instance.LockDoor(MQDoorManager.Door.F1_LivingRoomA, key));
			Assert.Equal("Locked", hover.hoverText);
			// On a locked door the press only checks the lock: the door stays Closed, the rattle
			// plays and the handles swing.
			Press(KeyCode.Space);
			Assert.Equal(DoorState.Closed, door.activeState);
			Assert.Equal("Locked", hover.hoverText);
			Assert.Equal(LockCheckedState.Checked, door.GetComponent<MQStateLockChecked>().activeState);
			Assert.Equal(PLAYBACK_STATE.PLAYING, LockedSound().state);
			Assert.Equal(DoorHandleSwingState.On, handles.activeState);
			Frames(10);
			Assert.NotEqual(0f, handle.localEulerAngles.z);
			// Six seconds lets the handle swing end, so the handle is back at 0 and the door never
			// moved.
			Host.Run(6f);
			Assert.Equal(DoorHandleSwingState.Off, handles.activeState);
			Assert.Equal(0f, handle.localEulerAngles.z);
			Assert.Equal(90f, Yaw(door), 1);

			Press(KeyCode.F);
			Host.Run(1f);
			// The key goes to the left hand, and the next press puts it into the keyhole.
			key.GetComponent<MQPickupableBehaviour>().PickUp();
			Host.Run(1f);
			Assert.Same(key, MQPlayerHands.instance.getLeftHandContents());
			Press(KeyCode.Space);
			Host.Run(1f);
			Assert.Same(door.transform.Find("Keyhole"), key.transform.parent);
			Assert.Equal(LockedState.Unlocked, doorLock.activeState);
			// Once unlocked, the door no longer takes the key.
			Assert.Null(door.GetComponent<MQReceivableBehaviour>());
			Host.Run(1.5f);
			Assert.Equal(DoorState.Opened, door.activeState);
			// Not reversed, the door opens the other way, from 90 to 180.
			Assert.Equal(180f, Yaw(door), 1);
		}

		[Fact]
		public void TheDoorManagerFindsTheHouseDoorsByNameAndLocksAndUnlocksThem()
		{
			MQStateDoor a = null, b = null, shed = null;
			PlayWith(() =>
			{
				Make("Door Manager").AddComponent<MQDoorManager>();
				Transform doors = Make("House - Doors").transform;
				a = MakeDoor("A", doors, Spawn + new Vector3(1f, 0f, -0.5f));
				a._name = MQDoorManager.Door.F1_LivingRoomA;
				b = MakeDoor("B", doors, Spawn + new Vector3(5f, 0f, 3f));
				b._name = MQDoorManager.Door.F1_LivingRoomB;
				// The shed is named but not under House - Doors, and the manager does not find it.
				shed = MakeDoor("Shed", null, Spawn + new Vector3(5f, 0f, -3f));
				shed._name = MQDoorManager.Door.F2_Bathroom;
			});
			MQDoorManager manager = MQDoorManager.instance;
			Assert.Same(a, manager.GetDoor(MQDoorManager.Door.F1_LivingRoomA));
			Assert.Same(b, manager.GetDoor(MQDoorManager.Door.F1_LivingRoomB));
			Assert.Null(manager.GetDoor(MQDoorManager.Door.F2_Bathroom));

			// Locking one door leaves the other as it was.
			manager.LockDoor(MQDoorManager.Door.F1_LivingRoomB);
			Assert.Equal(LockedState.Locked, b.GetComponent<MQStateLocked>().activeState);
			Assert.Equal(LockedState.Unlocked, a.GetComponent<MQStateLocked>().activeState);
			Assert.Same(b, manager.UnlockDoor(MQDoorManager.Door.F1_LivingRoomB));
			Assert.Equal(LockedState.Unlocked, b.GetComponent<MQStateLocked>().activeState);

			// locked again after an unlock, it still rattles
			manager.LockDoor(MQDoorManager.Door.F1_LivingRoomA);
			manager.UnlockDoor(MQDoorManager.Door.F1_LivingRoomA);
			manager.LockDoor(MQDoorManager.Door.F1_LivingRoomA);
			Press(KeyCode.Space);
			Assert.Equal(DoorState.Closed, a.activeState);
			Assert.Equal(PLAYBACK_STATE.PLAYING, LockedSound().state);
			// The rattle instance is still alive and is not released by the earlier unlock.
			Assert.False(LockedSound().released);
		}

		[Fact]
		public void ADoorPortalIsOpenWhileAnyOfItsDoorsIsNotClosed()
		{
			MQStateDoor a = null, b = null;
			SECTR_Portal portal = null;
			PlayWith(() =>
			{
				// Two doors share one doorway, and the portal is closed only while both are
				// Closed.
				a = MakeDoor("A", null, Spawn + new Vector3(1f, 0f, -0.5f));
				b = MakeDoor("B", null, Spawn + new Vector3(1f, 0f, 1.5f));
				GameObject gap = Make("Portal");
				portal = gap.AddComponent<SECTR_Portal>();
				MQDoorSECTR doorPortal = gap.AddComponent<MQDoorSECTR>();
				doorPortal._zoneFront = MQZoneManager.Zone.F1_Hallway;
				doorPortal._zoneBack = MQZoneManager.Zone.F1_LivingRoom;
				doorPortal._doors.Add(a);
				doorPortal._doors.Add(b);
			});
			// The portal takes its sectors from the zones named on MQDoorSECTR.
			Assert.Same(MQZoneManager.instance.GetZoneComponent(MQZoneManager.Zone.F1_Hallway).sector, portal.FrontSector);
			Assert.Same(MQZoneManager.instance.GetZoneComponent(MQZoneManager.Zone.F1_LivingRoom).sector, portal.BackSector);
			Assert.NotNull(portal.BackSector);
			Assert.Equal(SECTR_Portal.PortalFlags.Closed, portal.Flags);

			a.activeState = DoorState.Opened;
			// Flags 0 means the portal is open.
			Assert.Equal((SECTR_Portal.PortalFlags)0, portal.Flags);
			// B goes ajar before A closes, so the two are never Closed at once; ClosedAjar counts
			// as open.
			b.activeState = DoorState.ClosedAjar;
			a.activeState = DoorState.Closed;
			Assert.Equal((SECTR_Portal.PortalFlags)0, portal.Flags);
			b.activeState = DoorState.Closed;
			Assert.Equal(SECTR_Portal.PortalFlags.Closed, portal.Flags);
		}

		[Fact]
		public void ThePlayerWalkingInAndOutOfADoorZoneSetsAndClearsTheCurrentDoorZone()
		{
			Play();
			MQDoorZoneManager zones = MQDoorZoneManager.instance;
			Listener listener = Make("Listener").AddComponent<Listener>();
			MQDoorZoneManager.RegisterAllObserver(listener.Hear<MQDoorZoneManager.DoorZone>);
			Host.Build(() =>
			{
				// This is a 1 × 2 × 2 m trigger from 1 m to 2 m ahead of the spawn, from the floor
				// to 2 m up. Holding W must carry the player into it within 3 s.
				GameObject inside = Make("Inside", GameObject.Find("Game Scene/Door Zones").transform, Spawn + new Vector3(1.5f, 1f, 0f));
				BoxCollider box = inside.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(1f, 2f, 2f);
				inside.AddComponent<MQDoorZone>()._zone = MQDoorZoneManager.DoorZone.F1_LivingRoom_Inside;
			});
			Frames(2);
			Assert.Equal(MQDoorZoneManager.DoorZone.None, zones.currentZone);

			Input.Hold(KeyCode.W, true);
			RunUntil(() => zones.currentZone != MQDoorZoneManager.DoorZone.None, 3f);
			Input.Hold(KeyCode.W, false);
			Assert.Equal(MQDoorZoneManager.DoorZone.F1_LivingRoom_Inside, zones.currentZone);
			Input.Hold(KeyCode.S, true);
			RunUntil(() => zones.currentZone == MQDoorZoneManager.DoorZone.None, 3f);
			Input.Hold(KeyCode.S, false);
			// There are exactly two notices, entry then None, with no repeat while the player
			// stays inside.
			Assert.Equal(new object[] { MQDoorZoneManager.DoorZone.F1_LivingRoom_Inside, MQDoorZoneManager.DoorZone.None }, listener.heard);
		}

		[Fact]
		public void ShakingADoorRattlesItAndItsHandlesOnlyWhileThePlayerIsInNoDoorZone()
		{
			Play();
			MQStateDoor door = null;
			Host.Build(() =>
			{
				door = MakeDoor("Door", null, Spawn + new Vector3(1f, 0f, -0.5f));
				Make("Door_Handle_Front", door.transform, door.transform.position + new Vector3(0.1f, 1f, 1.3f));
				Make("Door_Handle_Back", door.transform, door.transform.position + new Vector3(-0.1f, 1f, 1.3f));
				door.gameObject.AddComponent<MQStateDoorShake>();
			});
			Frames(1);
			// MQStateDoorSwing and MQStateDoorHandleSwing are not added in Build, yet the asserts
			// below expect them on the door.
			MQStateDoorShake shake = door.GetComponent<MQStateDoorShake>();
			MQStateTriggerInteract trigger = door.GetComponent<MQStateTriggerInteract>();
			Transform handle = door.transform.Find("Door_Handle_Back");
			// The zone is set directly rather than by walking, and while the player is in it the
			// door must not move.
			MQDoorZoneManager.instance.PlayerEnteredZone(MQDoorZoneManager.DoorZone.F1_LivingRoom_Outside);

			shake.activeState = DoorShakeState.Shake;
			Assert.Equal(DoorSwingState.Swing, door.GetComponent<MQStateDoorSwing>().activeState);
			Assert.Equal(DoorHandleSwingState.On, door.GetComponent<MQStateDoorHandleSwing>().activeState);
			Frames(20);
			// Checked to three digits, shaking leaves the door at 90 while the player is in a
			// zone.
			Assert.Equal(90f, Yaw(door), 3);

			MQDoorZoneManager.instance.PlayerExitedZone(MQDoorZoneManager.DoorZone.F1_LivingRoom_Outside);
			Frames(20);
			// With the player in no zone, the door swings 1 to 15° off closed, the handles turn
			// and interact is switched off.
			Assert.InRange(Math.Abs(Yaw(door) - 90f), 1f, 15f);
			Assert.NotEqual(0f, handle.localEulerAngles.z);
			Assert.False(trigger.enabled);

			shake.activeState = DoorShakeState.NoShake;
			Assert.Equal(DoorSwingState.NoSwing, door.GetComponent<MQStateDoorSwing>().activeState);
			Assert.Equal(DoorHandleSwingState.Off, door.GetComponent<MQStateDoorHandleSwing>().activeState);
			// Three seconds after NoShake the door and handle are back at rest and interact is on
			// again.
			Host.Run(3f);
			Assert.Equal(90f, Yaw(door), 3);
			Assert.Equal(0f, handle.localEulerAngles.z);
			Assert.True(trigger.enabled);
		}

		[Fact]
		public void ANudgeOpensADoorAFewDegreesOnceAndFastClosesItQuickly()
		{
			MQStateDoor door = null;
			PlayWith(() => door = MakeDoor("Door", null, Spawn + new Vector3(1f, 0f, -0.5f)));
			MQStateDoorRotateBehaviour speed = door.GetComponent<MQStateDoorRotateBehaviour>();
			EventInstance sound = DoorSound();

			// Nudge acts once: the door opens 7°, to 97, and the behaviour falls back to Normal.
			speed.activeState = DoorStateRotateBehaviour.Nudge;
			Press(KeyCode.Space);
			// 0.75 is the State value for a nudge.
			Assert.Equal(0.75f, Param(sound, "State"));
			Host.Run(0.3f);
			Assert.Equal(DoorState.Opened, door.activeState);
			Assert.Equal(97f, Yaw(door), 1);
			Assert.Equal(DoorStateRotateBehaviour.Normal, speed.activeState);

			speed.activeState = DoorStateRotateBehaviour.Fast;
			Press(KeyCode.Space);
			// Type carries the behaviour's enum value, so Fast shows up as its number.
			Assert.Equal((float)DoorStateRotateBehaviour.Fast, Param(sound, "Type"));
			Host.Run(0.4f);
			Assert.Equal(DoorState.Closed, door.activeState);
			Assert.Equal(90f, Yaw(door), 1);
		}

		[Fact]
		public void ABrokenDoorHandleFallsFreely()
		{
			GameObject handle = Make("Handle", null, new Vector3(0f, 1f, 0f));
			// FreezeAll holds the handle at 1 m, so breaking it must free the body for it to fall
			// below 0 within 0.5 s.
			handle.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
			MQStateBrokenDoorHandle broken = handle.AddComponent<MQStateBrokenDoorHandle>();
			Host.Run(0.5f);
			Assert.Equal(1f, handle.transform.position.y);

			broken.activeState = BrokenDoorHandleState.Broken;
			Host.Run(0.5f);
			Assert.True(handle.transform.position.y < 0f, "handle at " + handle.transform.position);
		}

		[Fact]
		public void InteractOpensAndClosesADrawerButALockedOneOnlyRattles()
		{
			Play();
			GameObject drawer = null;
			MQTransformActionPull cabinet = null;
			Host.Build(() =>
			{
				cabinet = Make("Cabinet", null, Spawn + new Vector3(3f, 0f, 3f)).AddComponent<MQTransformActionPull>();
				cabinet.pullTransform = Make("Cabinet Drawer", cabinet.transform).transform;
				cabinet.pullTransform.localPosition = new Vector3(0f, 0.5f, 0.1f);
				// From the spawn, the player has this drawer in reach, so the first press below
				// must hit it.
				drawer = Make("Drawer", null, Spawn + new Vector3(1.2f, 1.37f, 0.22f));
				drawer.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.25f, 0.5f);
				MQTransformActionPull pull = drawer.AddComponent<MQTransformActionPull>();
				pull._axis = MQTransformActionPull.PullAxis.X;
				// It pulls 0.3 m along -X, so the open x is closedX - 0.3.
				pull.pullDistance = -0.3f;
				drawer.AddComponent<MQStateOpenClosed>()._objectType = OpenClosedStateType.MediumDraw;
				Set(drawer.AddComponent<MQStateLocked>(), "_activeState", LockedState.Unlocked);
				drawer.GetComponent<MQStateLocked>()._UpdateLockedText = true;
				MQStateTriggerInteract trigger = drawer.AddComponent<MQStateTriggerInteract>();
				trigger._targetObject = drawer;
				Set(trigger, "_triggerToStatesKeys", new List<string> { typeof(MQStateOpenClosed).ToString() });
				Set(trigger, "_triggerToStatesValues", new List<int> { (int)OpenClosedState.Open });
				// A press on an Open drawer sets the toggle value, Closed.
				Set(trigger, "_triggerToStatesToggleValues", new List<int> { (int)OpenClosedState.Closed });
			});
			Frames(2);
			MQStateOpenClosed state = drawer.GetComponent<MQStateOpenClosed>();
			MQHoverableBehaviour hover = drawer.GetComponent<MQHoverableBehaviour>();
			EventInstance sound = RuntimeManager.instances.Single(i => i.path == "event:/SFX/Player SFX/Hand Foley/Draws and Cupboards");
			float closedX = drawer.transform.position.x;
			// Type 1 is the medium drawer's sound type.
			Assert.Equal(1f, Param(sound, "Type"));

			Press(KeyCode.Space);
			Assert.Equal(OpenClosedState.Open, state.activeState);
			Assert.Equal("Close", hover.hoverText);
			Assert.Equal(PLAYBACK_STATE.PLAYING, sound.state);
			Assert.Equal(1f, Param(sound, "State"));
			Host.Run(1.5f);
			Assert.Equal(closedX - 0.3f, drawer.transform.position.x, 3);

			Press(KeyCode.Space);
			Assert.Equal(OpenClosedState.Closed, state.activeState);
			Assert.Equal("Open", hover.hoverText);
			Assert.Equal(0f, Param(sound, "State"));
			Host.Run(1.5f);
			Assert.Equal(closedX, drawer.transform.position.x, 3);

			drawer.GetComponent<MQStateLocked>().activeState = LockedState.Locked;
			// A locked drawer still starts the sound once, with State set to the Locked value, and
			// does not move.
			int starts = sound.startCount;
			Press(KeyCode.Space);
			Assert.Equal(OpenClosedState.Closed, state.activeState);
			Assert.Equal("Locked", hover.hoverText);
			Assert.Equal((float)OpenClosedState.Locked, Param(sound, "State"));
			Assert.Equal(starts + 1, sound.startCount);
			Host.Run(1f);
			Assert.Equal(closedX, drawer.transform.position.x, 3);

			// A pull of another transform moves that one from where it is; pushing it back halfway through takes over
			cabinet.StartAction();
			Frames(2);
			// Two frames in, it has moved less than 0.05 from where it stood, so it did not jump.
			Assert.InRange((cabinet.pullTransform.localPosition - new Vector3(0f, 0.5f, 0.1f)).magnitude, 0f, 0.05f);
			Host.Run(1.5f);
			// With no axis or distance set, the pull moves it 1 m along local +Z.
			Assert.Equal(new Vector3(0f, 0.5f, 1.1f), cabinet.pullTransform.localPosition);
			cabinet.StartReverseAction();
			Host.Run(0.5f);
			// Pulled again after half a reverse, it ends at the same open place and stops.
			cabinet.StartAction();
			Host.Run(1.5f);
			Assert.True(cabinet.ActionStopped());
			Assert.Equal(new Vector3(0f, 0.5f, 1.1f), cabinet.pullTransform.localPosition);
		}

		[Fact]
		public void AMultiPointRotationStepsThroughItsRotationsThenReversesOrResets()
		{
			Play();
			MQTransformActionMultiPointRotate reverse = Knob(MQTransformActionMultiPointRotate.RotationLoopFormat.Reverse);
			MQTransformActionMultiPointRotate reset = Knob(MQTransformActionMultiPointRotate.RotationLoopFormat.Reset);
			Frames(1);
			// Reverse walks back down after the last step: 45, 90, 45, 0, then up again.
			foreach (float yaw in new[] { 45f, 90f, 45f, 0f, 45f })
			{
				reverse.StartAction();
				// Half a second lets each 45° step finish before the yaw is read.
				Host.Run(0.5f);
				Assert.Equal(yaw, Yaw(reverse), 1);
			}
			// Reset starts the steps over after the last one, so the third action lands at 45
			// again.
			foreach (float yaw in new[] { 45f, 90f, 45f, 90f })
			{
				reset.StartAction();
				Host.Run(0.5f);
				Assert.Equal(yaw, Yaw(reset), 1);
			}
		}

		static MQTransformActionMultiPointRotate Knob(MQTransformActionMultiPointRotate.RotationLoopFormat format)
		{
			MQTransformActionMultiPointRotate knob = Make("Knob").AddComponent<MQTransformActionMultiPointRotate>();
			// Two equal steps of 45° about Y.
			MQTransformActionMultiPointRotate.RotationAxis step = new MQTransformActionMultiPointRotate.RotationAxis(45f, 0.3f, MQTransformActionMultiPointRotate.Axis.Y, TTEasing.Type.Sine);
			knob._steps = new[] { step, step };
			knob._format = format;
			return knob;
		}
	}
}
