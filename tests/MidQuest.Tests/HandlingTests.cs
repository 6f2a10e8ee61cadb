/*
 * Drives play-mode scenarios through the World host. Each test plays the scene and builds its
 * objects inside Host.Build. It lets frames pass so their setup runs, then presses keys and
 * advances time with Host.Run, Frames or RunUntil. Along the way it asserts on state machines,
 * transforms, lights, UI text and FMOD event instances. Helpers make a box collider, a lamp with a
 * child Light, an interact trigger and an inspectable pickup, placed relative to the main camera.
 * Space is pressed to interact, Mouse1 to cancel and F for the pocket phone.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using UnityEngine;
using Xunit;

namespace MidQuest.Tests
{
	public class HandlingTests : World
	{
		// A point straight ahead of the player's eyes.
		static Vector3 Ahead(float distance)
		{
			// The point is worked out from the main camera at call time. It does not follow later
			// camera moves.
			Transform eyes = Camera.main.transform;
			return eyes.position + eyes.forward * distance;
		}

		static GameObject Box(string name, Vector3 position, float size = 0.3f)
		{
			// The collider is a cube with side size. The default is 0.3; pickups use 0.2 and
			// receivers 0.4.
			GameObject go = Make(name, null, position);
			go.AddComponent<BoxCollider>().size = Vector3.one * size;
			return go;
		}

		// The object flips the target's state between two values when Interact is pressed on it.
		static MQStateTriggerInteract InteractTrigger(GameObject go, TTStateMachineBehaviour target, int state, int toggle)
		{
			MQStateTriggerInteract trigger = go.AddComponent<MQStateTriggerInteract>();
			trigger._targetObject = target.gameObject;
			// The three lists line up by index, with one entry each here: the target behaviour's
			// type name, the state to enter, and the state to flip back to.
			Set(trigger, "_triggerToStatesKeys", new List<string> { target.GetType().ToString() });
			Set(trigger, "_triggerToStatesValues", new List<int> { state });
			Set(trigger, "_triggerToStatesToggleValues", new List<int> { toggle });
			return trigger;
		}

		static MQLight Lamp(string name, Vector3 position)
		{
			MQLight lamp = Make(name, null, position).AddComponent<MQLight>();
			// The Light sits on a child named Bulb, which is why the tests fetch it with
			// GetComponentInChildren.
			Make("Bulb", lamp.transform, position).AddComponent<Light>();
			return lamp;
		}

		[Fact]
		public void InteractFlipsALightSwitchItsLightsGoTogetherAndTheSwitchFollowsTheLights()
		{
			Play();
			MQLight lamp = null, other = null;
			MQLightSwitch lightSwitch = null;
			MeshRenderer shade = null;
			Host.Build(() =>
			{
				lamp = Lamp("Lamp", new Vector3(-14f, 8f, -8f));
				shade = lamp.gameObject.AddComponent<MeshRenderer>();
				lamp._onMaterial = new Material(Shader.Find("Lamp On"));
				lamp._offMaterial = new Material(Shader.Find("Lamp Off"));
				// The assertions compare shade.material with the lamp's _onMaterialCopy and
				// _offMaterialCopy, not with the materials assigned here.
				lamp._lightRenderer.Add(shade);
				other = Lamp("Other Lamp", new Vector3(-13f, 8f, -8f));
				GameObject box = Box("Switch", Ahead(1.5f));
				box.AddComponent<MQHoverableBehaviour>();
				box.AddComponent<MQTransformActionRotate>()._x = true;
				lightSwitch = box.AddComponent<MQLightSwitch>();
				lightSwitch._lights = new[] { lamp, other };
				// The first Interact sets LightOn. The toggle value LightOff makes the next
				// Interact flip it back.
				InteractTrigger(box, lightSwitch, (int)LightSwitchState.LightOn, (int)LightSwitchState.LightOff);
			});
			// Two frames let the new components initialise before anything is read.
			Frames(2);
			Light bulb = lamp.GetComponentInChildren<Light>();
			// Single throws unless exactly one instance has this path. Its startCount is still 0
			// because nothing has been pressed.
			EventInstance click = FMODUnity.RuntimeManager.instances.Single(i => i.path == "event:/SFX/Player SFX/Hand Foley/Lightswitches");
			Assert.Equal(0, click.startCount);
			// Waiting 1.5 s lets the switch settle before its off rotation is recorded.
			Host.Run(1.5f);
			Quaternion offRotation = lightSwitch.transform.localRotation;
			Assert.False(bulb.enabled);
			Assert.Same(lamp._offMaterialCopy, shade.material);

			Press(KeyCode.Space);
			Assert.Equal(LightSwitchState.LightOn, lightSwitch.activeState);
			Assert.True(bulb.enabled);
			Assert.Equal(LightState.On, other.activeState);
			Assert.Same(lamp._onMaterialCopy, shade.material);
			Assert.Equal(1, click.startCount);
			// The click's State parameter is 1 for a switch-on press.
			Assert.Equal(1f, click.parameters.Single(p => p.name == "State").value);
			Host.Run(1.5f);
			// After 1.5 s the switch has turned more than 80 degrees, which shows the rotate
			// action animated it.
			Assert.True(Quaternion.Angle(offRotation, lightSwitch.transform.localRotation) > 80f);

			Press(KeyCode.Space);
			Assert.Equal(LightSwitchState.LightOff, lightSwitch.activeState);
			Assert.False(bulb.enabled);
			Assert.Equal(LightState.Off, other.activeState);
			Assert.Equal(2, click.startCount);

			// The switch follows its lights. With one lamp on it stays LightOff, and it reports
			// LightOn only once both lamps are on.
			lamp.activeState = LightState.On;
			Assert.Equal(LightSwitchState.LightOff, lightSwitch.activeState);
			other.activeState = LightState.On;
			Assert.Equal(LightSwitchState.LightOn, lightSwitch.activeState);
		}

		[Fact]
		public void FlickerVariesTheLightAndLoopsItsSoundThenFadesBackAndReleasesIt()
		{
			Play();
			MQLight lamp = null;
			MQLightFlickerBehaviour flicker = null;
			MQLightSwitch lightSwitch = null;
			Vector3 home = new Vector3(-14f, 8f, -8f);
			Host.Build(() =>
			{
				lightSwitch = Box("Switch", Ahead(1.5f)).AddComponent<MQLightSwitch>();
				lamp = Lamp("Lamp", home);
				// Set assigns _activeState by field name, so the lamp is On before any frame runs.
				Set(lamp, "_activeState", LightState.On);
				lightSwitch._lights = new[] { lamp };
				flicker = lamp.gameObject.AddComponent<MQLightFlickerBehaviour>();
				flicker._light = lamp;
				flicker._minIntensity = 0.2f;
				flicker._maxIntensity = 0.6f;
				// It flickers from the start, jitters the lamp, and holds its switch's sync while it flickers
				Set(flicker, "_activeState", LightFlickerState.On);
				flicker._allowMovement = true;
				flicker._flickerFrequency = 1f;
				flicker._flickerOffset = 0.05f;
				flicker._lightSwitch = lightSwitch;
			});
			Frames(2);
			Light bulb = lamp.GetComponentInChildren<Light>();

			// Starting the flicker plays the loop sound and clears the switch's _syncWithMQLights.
			flicker.enableFlicker(true);
			EventInstance loop = FMODUnity.RuntimeManager.instances.Single(i => i.path == "event:/SFX/Bulb Flicker Loop");
			Assert.Equal(PLAYBACK_STATE.PLAYING, loop.state);
			Assert.False(lightSwitch._syncWithMQLights);
			List<float> seen = new List<float>();
			HashSet<Vector3> places = new HashSet<Vector3>();
			// 240 frames are sampled. Only the last 120 are checked, for at least 21 distinct
			// intensities between 0.19 and 1.
			for (int i = 0; i < 240; ++i)
			{
				Host.Frame();
				seen.Add(bulb.intensity);
				places.Add(lamp.transform.position);
			}
			Assert.True(seen.Skip(120).Distinct().Count() > 20);
			Assert.All(seen.Skip(120), v => Assert.InRange(v, 0.19f, 1f));
			// More than 20 distinct positions show that _allowMovement jitters the lamp.
			Assert.True(places.Count > 20);

			// Waiting until the lamp is away from home means the next check proves that disabling
			// puts it back, rather than the lamp happening to be there.
			RunUntil(() => lamp.transform.position != home);
			flicker.enableFlicker(false);
			Assert.True(lamp.transform.position == home);
			Assert.True(lightSwitch._syncWithMQLights);
			Assert.Equal(PLAYBACK_STATE.STOPPED, loop.state);
			// Ending the flicker both stops and releases the loop instance, and restores the
			// switch's sync.
			Assert.True(loop.released);
			Host.Run(3f);
			// Three seconds later the intensity is back at 1, to three decimal places, and the
			// lamp is still On.
			Assert.Equal(1f, bulb.intensity, 3);
			Assert.True(bulb.enabled);
			Assert.Equal(LightState.On, lamp.activeState);

			// Set to disable the lights after flickering, it fades them out and leaves them off
			flicker._disableLightsAfterFlicker = true;
			flicker.enableFlicker(true);
			Host.Run(1f);
			flicker.enableFlicker(false);
			Host.Run(3f);
			Assert.False(bulb.enabled);
			// After the 3 s fade the bulb is disabled and the lamp state is Off.
			Assert.Equal(LightState.Off, lamp.activeState);
		}

		[Fact]
		public void AFailingLightBlowsOutAndEndsDisabledOrSputtersAndReturns()
		{
			Play();
			MQLight blown = null, sputtering = null;
			MQLightFailBehaviour blowOut = null, sputter = null;
			Host.Build(() =>
			{
				blown = Lamp("Lamp", new Vector3(-14f, 8f, -8f));
				Set(blown, "_activeState", LightState.On);
				blowOut = blown.gameObject.AddComponent<MQLightFailBehaviour>();
				blowOut._light = blown;
				sputtering = Lamp("Other Lamp", new Vector3(-13f, 8f, -8f));
				Set(sputtering, "_activeState", LightState.On);
				sputter = sputtering.gameObject.AddComponent<MQLightFailBehaviour>();
				sputter._light = sputtering;
				// blowOut keeps the default fail type. The assertions show it ends Disabled with
				// its lamp Off, while sputter uses SputterAndReturn.
				sputter._failType = MQLightFailBehaviour.FailType.SputterAndReturn;
			});
			Frames(2);
			Light bulb = sputtering.GetComponentInChildren<Light>();

			// Both failures start on the same frame.
			blowOut.activeState = LightFailState.Triggering;
			sputter.activeState = LightFailState.Triggering;
			Host.Run(0.5f);
			// Half a second in, the sputtering bulb's intensity lies between 0.01 and 0.9.
			Assert.InRange(bulb.intensity, 0.01f, 0.9f);
			Host.Run(2f);
			Assert.Equal(LightFailState.Disabled, blowOut.activeState);
			Assert.Equal(LightState.Off, blown.activeState);
			Assert.False(blown.GetComponentInChildren<Light>().enabled);
			// The pop sound has started exactly once.
			Assert.Equal(1, FMODUnity.RuntimeManager.instances.Single(i => i.path == "event:/SFX/Bulb Pop").startCount);
			// By 2.5 s the sputtering light is Active again, at intensity 1 and enabled.
			Assert.Equal(LightFailState.Active, sputter.activeState);
			Assert.Equal(1f, bulb.intensity, 3);
			Assert.True(bulb.enabled);
		}

		// A small object in front of the player that can be inspected (and held when holdable).
		static MQPickupableBehaviour Pickup(string name, Vector3 position, bool holdable)
		{
			GameObject go = Box(name, position, 0.2f);
			go.AddComponent<MQHoverableBehaviour>();
			go.AddComponent<MQInspectableBehaviour>();
			MQPickupableBehaviour pickup = go.AddComponent<MQPickupableBehaviour>();
			// holdable decides whether a second Interact moves the object from inspection into the
			// hand.
			pickup._isObjectHoldable = holdable;
			return pickup;
		}

		[Fact]
		public void InteractInspectsAPickupInteractAgainHoldsItAndCancelDropsItOnTheFloor()
		{
			Play();
			MQPickupableBehaviour cup = null;
			Host.Build(() => cup = Pickup("Cup", Ahead(1.2f), true));
			Frames(2);
			MQPlayerHands hands = MQPlayerHands.instance;
			UnityEngine.UI.Text prompt = MQInspectorTextBehaviour.instance.GetComponent<UnityEngine.UI.Text>();

			// The first Interact inspects the cup. It is parented under the inspector, walking is
			// disabled and mouse look is controlled externally.
			Press(KeyCode.Space);
			Assert.Equal(PickUpState.Inspected, cup.activeState);
			Assert.Equal(InspectionState.Inspecting, cup.GetComponent<MQInspectableBehaviour>().activeState);
			Assert.Same(hands._inspector.transform, cup.transform.parent);
			Assert.False(TTMoveScript.instance.enabled);
			Assert.True(TTMouseLook.instance.controlledExternally);
			// After 2.5 s the "Pick up?" prompt is almost fully opaque and the field of view is
			// 40.
			Host.Run(2.5f);
			Assert.Equal("Pick up?", prompt.text);
			Assert.True(prompt.color.a > 0.9f);
			Assert.Equal(40f, Camera.main.fieldOfView, 1);

			// The second Interact puts the cup in the left hand, ends inspection and gives
			// movement and look back to the player.
			Press(KeyCode.Space);
			Assert.Equal(PickUpState.Held, cup.activeState);
			Assert.Same(hands._leftHand.transform, cup.transform.parent);
			Assert.Equal(InspectionState.NotInspecting, cup.GetComponent<MQInspectableBehaviour>().activeState);
			Assert.True(TTMoveScript.instance.enabled);
			Assert.False(TTMouseLook.instance.controlledExternally);
			Host.Run(1f);
			// One second later the prompt has faded below 0.1 alpha.
			Assert.True(prompt.color.a < 0.1f);

			// Cancel drops the cup. After 1.5 s it is unparented at y 4.4, the head is back under
			// the player with zero pitch, and the cup's layer is Default.
			Press(KeyCode.Mouse1);
			Host.Run(1.5f);
			Assert.Equal(PickUpState.Dropped, cup.activeState);
			Assert.Null(cup.transform.parent);
			Assert.Equal(4.4f, cup.transform.position.y, 2);
			Assert.Same(MQPlayer.instance.transform, hands._head.transform.parent);
			Assert.Equal(0f, hands._head.transform.eulerAngles.x, 1);
			Assert.Equal(LayerMask.NameToLayer("Default"), cup.gameObject.layer);
		}

		[Fact]
		public void CancelPutsAnObjectThatCannotBeHeldBackAndAKeptObjectGoesUnderTheHead()
		{
			Play();
			MQPickupableBehaviour vase = null, key = null;
			// start is taken once, before building, so every later pickup goes to the same spot
			// and the put-back checks can compare against it.
			Vector3 start = Ahead(1.2f);
			Host.Build(() => vase = Pickup("Vase", start, false));
			Frames(2);

			Press(KeyCode.Space);
			Host.Run(1f);
			Assert.Equal(PickUpState.Inspected, vase.activeState);
			// A pickup that can't be held stays Inspected on a second Interact.
			Press(KeyCode.Space);
			Assert.Equal(PickUpState.Inspected, vase.activeState);
			// Cancel puts it back. It becomes Placed, unparented, within 0.01 of start, with
			// movement restored.
			Press(KeyCode.Mouse1);
			Host.Run(1f);
			Assert.Equal(PickUpState.Placed, vase.activeState);
			Assert.Null(vase.transform.parent);
			Assert.True((vase.transform.position - start).magnitude < 0.01f);
			Assert.True(TTMoveScript.instance.enabled);

			// Each pickup is deactivated before the next one is built at the same start point.
			vase.gameObject.SetActive(false);
			MQPickupableBehaviour cup = null;
			// With _autoDrop set, cancel from the hand puts the cup back at start as Placed
			// instead of dropping it.
			Host.Build(() => { cup = Pickup("Cup", start, true); cup._autoDrop = true; });
			Frames(2);
			Press(KeyCode.Space);
			Host.Run(1f);
			Press(KeyCode.Space);
			Host.Run(1f);
			Press(KeyCode.Mouse1);
			Host.Run(1f);
			Assert.Equal(PickUpState.Placed, cup.activeState);
			Assert.Null(cup.transform.parent);
			Assert.True((cup.transform.position - start).magnitude < 0.01f);

			cup.gameObject.SetActive(false);
			// With _keepObject set, the second Interact keeps the key. It goes under the object
			// named "Underneath Head", at that parent's position.
			Host.Build(() => { key = Pickup("Key", start, true); key._keepObject = true; });
			Frames(2);
			Press(KeyCode.Space);
			Host.Run(1f);
			Press(KeyCode.Space);
			Host.Run(1f);
			Assert.Equal(PickUpState.Kept, key.activeState);
			Assert.Equal("Underneath Head", key.transform.parent.name);
			Assert.True((key.transform.position - key.transform.parent.position).magnitude < 0.01f);
		}

		[Fact]
		public void AReceiverPlacesAnAcceptedHeldObjectFiresItsTriggerAndRefusesOthers()
		{
			Play();
			MQPickupableBehaviour cup = null;
			MQReceivableBehaviour refuser = null, tray = null;
			GameObject slot = null;
			MQStateTriggered triggered = null;
			Host.Build(() =>
			{
				cup = Pickup("Cup", Ahead(1f), true);
				refuser = Box("Shelf", Ahead(1.8f), 0.4f).AddComponent<MQReceivableBehaviour>();
				// The shelf accepts only a Plate. It sits at 1.8, in front of the tray at 2.3, so
				// it is reached first.
				refuser._acceptableObjects = new[] { Make("Plate") };
				tray = Box("Tray", Ahead(2.3f), 0.4f).AddComponent<MQReceivableBehaviour>();
				slot = Make("Slot", tray.transform, new Vector3(0f, 0.3f, 0f));
				slot.transform.localEulerAngles = new Vector3(0f, 0f, 20f);
				// Full Slot already holds a Saucer and the limit is 1. The test expects the cup in
				// Slot, the second placement location.
				GameObject full = Make("Full Slot", tray.transform);
				Make("Saucer", full.transform);
				tray._objectLimit = 1;
				tray._placementType = PlacementType.PlaceExactly;
				tray._targetPlacementLocations = new[] { full, slot };
				// The assertions expect Slot's world rotation of 20 degrees about z, and a world
				// offset of 0.1 on y from _targetOffset.
				tray._localRotation = false;
				tray._setOffset = true;
				tray._targetOffset = new Vector3(0f, 0.1f, 0f);
				triggered = Make("Bell").AddComponent<MQStateTriggered>();
				MQStateTrigger trigger = Make("Bell Trigger").AddComponent<MQStateTrigger>();
				trigger._targetObject = triggered.gameObject;
				Set(trigger, "_triggerToStatesKeys", new List<string> { "MQStateTriggered" });
				Set(trigger, "_triggerToStatesValues", new List<int> { (int)TriggeredState.Triggered });
				// The trigger's key names MQStateTriggered and its value Triggered, so the tray's
				// trigger object drives the Bell.
				tray._triggerObject = trigger.gameObject;
			});
			List<ReceivableEventType> heard = new List<ReceivableEventType>();
			// The delegate records each event type the tray raises.
			tray.addDelegate((type, receiver) => heard.Add(type));
			Frames(2);
			Press(KeyCode.Space);
			Host.Run(1f);
			Press(KeyCode.Space);
			Host.Run(1f);
			Assert.Same(MQPlayerHands.instance._leftHand.transform, cup.transform.parent);

			// Interact on the refusing shelf leaves the cup Held in the left hand.
			Press(KeyCode.Space);
			Host.Run(1f);
			Assert.Same(MQPlayerHands.instance._leftHand.transform, cup.transform.parent);
			Assert.Equal(PickUpState.Held, cup.activeState);

			// Deactivating the shelf leaves the tray as the object ahead.
			refuser.gameObject.SetActive(false);
			Frames(2);
			Press(KeyCode.Space);
			// The cup is Placed at once. The receivedObject event arrives only after the placement
			// second has passed.
			Assert.Equal(PickUpState.Placed, cup.activeState);
			Assert.Empty(heard);
			Host.Run(1f);
			Assert.Equal(new[] { ReceivableEventType.receivedObject }, heard);
			Assert.Same(slot.transform, cup.transform.parent);
			Assert.True((cup.transform.position - slot.transform.position - new Vector3(0f, 0.1f, 0f)).magnitude < 0.01f);
			Assert.Equal(20f, cup.transform.eulerAngles.z, 1);
			Assert.Equal(TriggeredState.Triggered, triggered.activeState);
			Assert.True(TTMoveScript.instance.enabled);
		}

		[Fact]
		public void ABookOpensWhileInspectedClosesAfterAndInteractOpensAndClosesItWhileHeld()
		{
			Play();
			MQPickupableBehaviour book = null;
			Host.Build(() =>
			{
				book = Pickup("Book", Ahead(1.2f), true);
				book.gameObject.AddComponent<Animator>();
				book.gameObject.AddComponent<MQStateInteractiveBook>();
			});
			Frames(2);
			Animator animator = book.GetComponent<Animator>();
			MQStateInteractiveBook pages = book.GetComponent<MQStateInteractiveBook>();

			// Inspecting opens the book at once, and cancel closes it at once.
			Press(KeyCode.Space);
			Assert.Equal(InteractiveBookState.Open, pages.activeState);
			Assert.Equal("Book Open", animator.currentStateName);
			Host.Run(1f);
			Press(KeyCode.Mouse1);
			Assert.Equal("Book Closed", animator.currentStateName);
			Host.Run(1.5f);

			// Inspecting again and then holding leaves the book closed. While held, each Interact
			// toggles it open or closed.
			Press(KeyCode.Space);
			Host.Run(1f);
			Press(KeyCode.Space);
			Assert.Equal(PickUpState.Held, book.activeState);
			Assert.Equal("Book Closed", animator.currentStateName);
			Host.Run(1f);
			Press(KeyCode.Space);
			Assert.Equal("Book Open", animator.currentStateName);
			Press(KeyCode.Space);
			Assert.Equal("Book Closed", animator.currentStateName);

			// Opening it and cancelling straight away plays the closed state. After 1.5 s a
			// further Interact leaves the pages Closed.
			Press(KeyCode.Space);
			Press(KeyCode.Mouse1);
			Assert.Equal("Book Closed", animator.currentStateName);
			Host.Run(1.5f);
			Press(KeyCode.Space);
			Assert.Equal(InteractiveBookState.Closed, pages.activeState);
		}

		[Fact]
		public void FTakesThePhoneOutWithItsTorchOnAndPutsItAway()
		{
			Play();
			MQPocketObject phone = MQPocketObject.instance;
			Transform body = TTMoveScript.instance.transform;
			// The pocket object starts Held with its light on.
			Assert.Equal(PocketObjectState.Held, phone.activeState);
			Assert.True(phone._light.activeSelf);

			// F puts it away: the light and the first child are hidden at once. Within a second it
			// rests under the body at local (0.2, -0.4, 0).
			Press(KeyCode.F);
			Assert.Equal(PocketObjectState.Placed, phone.activeState);
			Assert.False(phone._light.activeSelf);
			Assert.False(phone.transform.GetChild(0).gameObject.activeSelf);
			Host.Run(1f);
			Assert.Same(body, phone.transform.parent);
			Assert.True((phone.transform.localPosition - new Vector3(0.2f, -0.4f, 0f)).magnitude < 0.001f);

			// F again shows the light and the model and, within a second, moves the phone to the
			// right hand.
			Press(KeyCode.F);
			Assert.Equal(PocketObjectState.Held, phone.activeState);
			Assert.True(phone._light.activeSelf);
			Assert.True(phone.transform.GetChild(0).gameObject.activeSelf);
			Host.Run(1f);
			Assert.Same(MQPlayerHands.instance._rightHand.transform, phone.transform.parent);
			Assert.True((phone.transform.position - phone.transform.parent.position).magnitude < 0.01f);

			// a pocket object without a light
			phone._light = null;
			Press(KeyCode.F);
			Assert.Equal(PocketObjectState.Placed, phone.activeState);
			Press(KeyCode.F);
			Assert.Equal(PocketObjectState.Held, phone.activeState);
		}

		[Fact]
		public void TheAutomaticPhoneComesOutInTheDarkAndGoesAwayWhereALightIsOnAsSwitchesChangeIt()
		{
			Play();
			MQPocketObject phone = MQPocketObject.instance;
			// _automaticPhone makes the phone follow the room's lighting, and F no longer moves
			// it.
			phone._automaticPhone = true;
			MQZone living = MQZoneManager.instance.GetZoneComponent(MQZoneManager.Zone.F1_LivingRoom);
			Vector3 room = living.transform.position;
			MQLightSwitch lightSwitch = null;
			Host.Build(() =>
			{
				MQLight lamp = Lamp("Lamp", room + new Vector3(0f, 1f, 2f));
				Set(lamp, "_activeState", LightState.On);
				// The bulb child is tagged Light. After the zone switches to Past1958, the test
				// waits until the living room lists exactly one light.
				lamp.transform.GetChild(0).tag = "Light";
				GameObject box = Box("Switch", room + new Vector3(3f, 0f, 0f));
				box.AddComponent<MQTransformActionRotate>();
				lightSwitch = box.AddComponent<MQLightSwitch>();
				lightSwitch._lights = new[] { lamp };
			});
			living.activeState = MQZoneManager.TimePeriod.Past1958;
			RunUntil(() => living.lights.Length == 1);

			Transform player = MQPlayer.instance.transform;
			Vector3 hallway = player.position;
			// The player keeps hallway height but takes the room's x and z, which changes the
			// current zone. In the lit room the phone is put away.
			player.position = new Vector3(room.x, hallway.y, room.z);
			RunUntil(() => MQZoneManager.instance.currentZone == MQZoneManager.Zone.F1_LivingRoom);
			Assert.Equal(PocketObjectState.Placed, phone.activeState);
			Assert.False(phone._light.activeSelf);

			Press(KeyCode.F);
			Assert.Equal(PocketObjectState.Placed, phone.activeState);

			// Turning the switch off takes the phone out with its torch on, and turning it on
			// again puts the phone away. Each change is visible straight after the assignment.
			lightSwitch.activeState = LightSwitchState.LightOff;
			Assert.Equal(PocketObjectState.Held, phone.activeState);
			Assert.True(phone._light.activeSelf);
			lightSwitch.activeState = LightSwitchState.LightOn;
			Assert.Equal(PocketObjectState.Placed, phone.activeState);

			// Back in the unlit hallway the phone comes out again.
			player.position = hallway;
			RunUntil(() => MQZoneManager.instance.currentZone == MQZoneManager.Zone.F1_Hallway);
			Assert.Equal(PocketObjectState.Held, phone.activeState);
			Assert.True(phone._light.activeSelf);

			// a pocket object never taken out stays in its place when the player enters a lit room
			MQPocketObject spare = Make("Torch", TTMoveScript.instance.transform).AddComponent<MQPocketObject>();
			spare._light = Make("Beam", spare.transform);
			spare._automaticPhone = true;
			// One frame lets the spare initialise before the player moves.
			Frames(1);
			player.position = new Vector3(room.x, hallway.y, room.z);
			RunUntil(() => MQZoneManager.instance.currentZone == MQZoneManager.Zone.F1_LivingRoom);
			Assert.Same(TTMoveScript.instance.transform, spare.transform.parent);
		}

		[Fact]
		public void TheHeldPhoneSwaysWithLookAndBobsWhileWalkingButNotWhilePaused()
		{
			Play();
			Transform model = MQPocketObject.instance.transform.GetChild(0);
			// The sway component is added to the phone's first child.
			PhoneHeldMovement sway = model.gameObject.AddComponent<PhoneHeldMovement>();
			Frames(2);
			// Its resting yaw is 270. Escape once disables the sway and a second Escape enables it
			// again.
			Assert.Equal(270f, model.localEulerAngles.y, 1);
			Press(KeyCode.Escape);
			Assert.False(sway.enabled);
			Press(KeyCode.Escape);
			Assert.True(sway.enabled);

			for (int i = 0; i < 10; ++i)
			{
				// Ten frames of horizontal mouse movement swing the yaw above 280. Sixty idle
				// frames bring it back to 270.
				Input.MoveMouse(20f, 0f);
				Host.Frame();
			}
			Assert.True(model.localEulerAngles.y > 280f);
			Frames(60);
			Assert.Equal(270f, model.localEulerAngles.y, 1);

			List<float> heights = new List<float>();
			// Holding W for 60 frames has to move the model's height by more than 0.001.
			Input.Hold(KeyCode.W, true);
			for (int i = 0; i < 60; ++i)
			{
				Host.Frame();
				heights.Add(model.localPosition.y);
			}
			Input.Hold(KeyCode.W, false);
			Assert.True(heights.Max() - heights.Min() > 0.001f);
		}

		[Fact]
		public void TheTorchPromptShowsOnceWhenItsTimerRunsOutAndFHidesIt()
		{
			// The prompt shows once a session (a static flag): start the session afresh.
			typeof(MQLightTrainingPrompt).GetField("_hasShown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
			Play();
			MQLightTrainingPrompt prompt = null;
			Host.Build(() =>
			{
				// The label sits under the HUD Canvas with fully transparent text and an Image
				// child. Its timer limit is 1 second.
				GameObject label = new GameObject("Torch Prompt", typeof(RectTransform));
				label.transform.SetParent(GameObject.Find("HUD Canvas").transform, false);
				label.AddComponent<UnityEngine.UI.Text>().color = new Color(1f, 1f, 1f, 0f);
				Make("Icon", label.transform).AddComponent<UnityEngine.UI.Image>();
				prompt = label.AddComponent<MQLightTrainingPrompt>();
				prompt.limit = 1f;
			});
			Frames(2);
			UnityEngine.UI.Text text = prompt.GetComponent<UnityEngine.UI.Text>();

			// Half a second in, the text is still invisible. After 3.5 s in all it shows the
			// flashlight hint almost fully opaque.
			prompt.activeState = TimerState.Incrementing;
			Host.Run(0.5f);
			Assert.True(text.color.a < 0.01f);
			Host.Run(3f);
			Assert.Equal("[F] Phone Flashlight", text.text);
			Assert.True(text.color.a > 0.9f);

			// F fades the hint out within a second and resets the timer.
			Press(KeyCode.F);
			Host.Run(1f);
			Assert.True(text.color.a < 0.01f);
			Assert.Equal(TimerState.Reset, prompt.activeState);

			// Running to AtLimit a second time leaves the text hidden.
			prompt.activeState = TimerState.Incrementing;
			Host.Run(4f);
			Assert.Equal(TimerState.AtLimit, prompt.activeState);
			Assert.True(text.color.a < 0.01f);
		}
	}
}
