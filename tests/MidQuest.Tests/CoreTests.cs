using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MidQuest.Tests
{
	// The game's core as the booted game joins it: reach and hover, interaction, zones, the inventory, story frames.
	public class CoreTests : World
	{
		static GameObject InView(string name, float distance)
		{
			Transform eyes = Camera.main.transform;
			GameObject go = Make(name, null, eyes.position + eyes.forward * distance);
			go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
			return go;
		}

		static string PromptText(GameObject go)
		{
			// The prompt is a prefab instance under the object, hence Unity's "(Clone)" suffix. A
			// missing prompt and an inactive one both read as null.
			Transform prompt = go.transform.Find("MQ_HoverPrompt(Clone)");
			return prompt != null && prompt.gameObject.activeSelf ? prompt.GetComponentInChildren<Text>().text : null;
		}

		[Fact]
		public void LookingAtAnObjectInReachShowsItsHoverTextAndLookingAwayClearsIt()
		{
			Play();
			GameObject cup = InView("Cup", 1.5f);
			cup.AddComponent<MQHoverableBehaviour>().UpdateHoverText("Drink");
			// At 6 m and a metre higher it stays out of reach, so only the cup may become
			// objectInReach.
			GameObject far = InView("Far Cup", 6f);
			far.transform.position += Vector3.up;
			far.AddComponent<MQHoverableBehaviour>();
			Frames(2);

			Assert.Equal(cup, MQInReach.instance.objectInReach);
			Assert.Equal(InReachState.ObjectInRange, MQInReach.instance.activeState);
			Assert.Equal("Drink", PromptText(cup));

			// A quarter turn about world up takes the cup out of sight, and its prompt must then
			// be hidden or gone.
			MQPlayer.instance.head.transform.Rotate(new Vector3(0f, 90f, 0f), Space.World);
			Frames(2);
			Assert.Null(MQInReach.instance.objectInReach);
			Assert.Equal(InReachState.NothingInRange, MQInReach.instance.activeState);
			Assert.Null(PromptText(cup));
		}

		[Fact]
		public void InteractRunsTheRotateActionOfTheObjectInReachOnly()
		{
			Play();
			GameObject lid = InView("Lid", 1.5f);
			MQTransformActionRotate rotate = lid.AddComponent<MQTransformActionRotate>();
			rotate._y = true;
			lid.AddComponent<MQInteractTransformAction>();
			Frames(2);

			Press(KeyCode.Space);
			// Two seconds lets the rotation finish: the lid must end turned and no longer
			// rotating.
			Host.Run(2f);
			Assert.False(rotate.isRotating);
			Quaternion opened = lid.transform.rotation;
			Assert.NotEqual(Quaternion.identity, opened);

			// Ten metres up puts the lid out of reach, so the press below must leave its rotation
			// as it was.
			lid.transform.position += Vector3.up * 10f;
			Frames(2);
			Press(KeyCode.Space);
			Host.Run(2f);
			Assert.Equal(opened, lid.transform.rotation);
		}

		[Fact]
		public void ThePlayerEnteringAZoneMakesItCurrentAndAZoneSwapsItsRoomWithThePeriod()
		{
			Play();
			Listener listener = Make("Listener").AddComponent<Listener>();
			MQZoneManager.RegisterAllObserver(listener.Hear<MQZoneManager.Zone>);
			// Hear records each zone the manager announces, in order.
			MQZone livingRoom = MQZoneManager.instance.GetZoneComponent(MQZoneManager.Zone.F1_LivingRoom);

			MQPlayer.instance.transform.position = livingRoom.transform.position;
			Frames(3);
			Assert.Equal(MQZoneManager.Zone.F1_LivingRoom, MQZoneManager.instance.currentZone);
			// There must be exactly one notice: no other zone announced first and no repeat.
			Assert.Equal(new object[] { MQZoneManager.Zone.F1_LivingRoom }, listener.heard);

			// The room keeps one child group per period, and switching to Past1958 shows Objects58
			// and hides Objects15.
			GameObject objects58 = GameObject.Find("House - 1F Living Room").transform.Find("Objects58").gameObject;
			Assert.False(objects58.activeSelf);
			livingRoom.activeState = MQZoneManager.TimePeriod.Past1958;
			// isLoading stays true while the room swaps its groups, so the asserts below read only
			// after that ends.
			RunUntil(() => !livingRoom.isLoading);
			Assert.True(objects58.activeSelf);
			Assert.False(GameObject.Find("House - 1F Living Room").transform.Find("Objects15").gameObject.activeSelf);

			// a zone with no room of its own is done loading at once
			MQZone entrance = Make("Entrance Hall").AddComponent<MQZone>();
			entrance._zone = MQZoneManager.Zone.GF_EntranceHall;
			entrance.activeState = MQZoneManager.TimePeriod.Past1958;
			RunUntil(() => !entrance.isLoading, 1f);
		}

		[Fact]
		public void TheInventoryFindsAnItemByItsKeyAndByItsId()
		{
			Play();
			// The item is built inactive so its private fields are set before its Awake and
			// OnEnable run on SetActive(true).
			GameObject lucy = new GameObject("Lucy Figure");
			lucy.SetActive(false);
			MQItem item = lucy.AddComponent<MQItem>();
			Set(item, "_timePeriod", MQItem.TimePeriod.Common);
			Set(item, "_category", (int)MQCommonItems.Category.Characters);
			Set(item, "_index", (int)MQCommonItems.Characters.Lucy);
			lucy.SetActive(true);

			Assert.Equal(item, MQInventory.instance.GetItem(MQCommonItems.Characters.Lucy));
			// The key is the period, "+", then category "." index: Common, Characters and Lucy
			// give "Common+Characters.Lucy".
			Assert.Equal(item, MQInventory.instance.GetItemByKey("Common+Characters.Lucy"));
			// Rose has no item registered, so the lookup gives null rather than another
			// character's item.
			Assert.Null(MQInventory.instance.GetItem(MQCommonItems.Characters.Rose));

			// registered again (as OnValidate does) after its index changed
			Set(item, "_index", (int)MQCommonItems.Characters.Rose);
			item.RegisterItem();
			Assert.Equal(item, MQInventory.instance.GetItem(MQCommonItems.Characters.Rose));
		}

		[Fact]
		public void AStoryRestoresEachFrameAndMovesOnWhenTheFramesConditionsAreMet()
		{
			Play();
			GameObject story = Make("Story Root");
			GameObject box = Make("Box", story.transform);
			MQLight lamp = Make("Lamp", story.transform).AddComponent<MQLight>();
			MQSBFrame initial = new MQSBFrame { _frameName = "Initial" };
			MQSBFrame started = new MQSBFrame { _frameName = "Started", _frameIndex = 1 };
			// Each snapshot records the box where it stands: x = 1 for Initial and x = 2 for
			// Started. The box is then sent back to 0 so the asserts show the frames restoring it.
			box.transform.localPosition = new Vector3(1f, 0f, 0f);
			initial.SnapshotObject(box, null, false);
			box.transform.localPosition = new Vector3(2f, 0f, 0f);
			started.SnapshotObject(box, initial, false);
			box.transform.localPosition = Vector3.zero;
			// Initial moves on only once the lamp's MQLight state machine reads On.
			MQSBTransitionConditionGroup lampOn = new MQSBTransitionConditionGroup();
			lampOn._conditions.Add(new MQSBTransitionCondition { _type = MQSBTransitionCondition.Type.ObjectState, _stateObject = lamp.gameObject, _stateMachine = "MQLight", _state = (int)LightState.On });
			initial._transitionConditions.Add(lampOn);

			Listener listener = Make("Listener").AddComponent<Listener>();
			MQSBFrameController controller = null;
			// The fields are set in the same Build as AddComponent, before any frame runs the
			// controller.
			Host.Build(() =>
			{
				controller = story.AddComponent<MQSBFrameController>();
				Set(controller, "_frames", new List<MQSBFrame> { initial, started });
				Set(controller, "_currentFrame", 0);
				controller.RegisterAllObserver(listener.Hear<MQSBFrameController.Event>);
			});
			Frames(2);
			Assert.Equal(new Vector3(1f, 0f, 0f), box.transform.localPosition);
			Assert.Equal("Initial", controller.GetCurrentFrameName());

			lamp.activeState = LightState.On;
			Frames(2);
			Assert.Equal(new Vector3(2f, 0f, 0f), box.transform.localPosition);
			Assert.Equal("Started", controller.GetCurrentFrameName());

			// Stepping past the last frame ends the story. Each frame start and the end are
			// announced once each.
			controller.NextFrame();
			Assert.True(controller.HasFinished());
			Assert.Equal(new object[] { MQSBFrameController.Event.FrameStarted, MQSBFrameController.Event.FrameStarted, MQSBFrameController.Event.AllFramesEnded }, listener.heard);
		}
	}
}
