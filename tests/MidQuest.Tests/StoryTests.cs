/*
 * Checks the story controller from the booted game. It covers how a frame moves on once its
 * transition conditions are met, how frames restore recorded object state and run their start and
 * end events, and how dialogue lines become timed subtitles. Frame, Talk and Story build MQSBFrame
 * lists and write them into a controller's private _frames and _currentFrame, so a story starts at
 * frame 0. In the common two-frame story, GetCurrentFrameIndex reading 1 means frame 0's condition
 * was met. Tests move the player, change states or run game time, then compare frame indexes,
 * subtitle text, object transforms and listener calls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Cond = MQSBTransitionCondition;
using Zone = MQZoneManager.Zone;

namespace MidQuest.Tests
{
	// Story frames, their transition conditions, and the dialogue they play.
	public class StoryTests : World
	{
		/// <summary>
		/// A CSV with ID, CHARACTER, LINE, AUDIO and COMMENTS columns. The quoted line keeps its
		/// comma in the subtitle, and frames refer to rows by ID as a string.
		/// </summary>
		const string Lines = "ID,CHARACTER,LINE,AUDIO,COMMENTS\n1,John,Welcome home.,,\n2,Rose,\"Hello, Lisa\",,she waves\n3,Lisa,Hi.,,\n";

		/// <summary>
		/// Used as a frame-event target by its method name, Called. It records the story's frame
		/// index at each call.
		/// </summary>
		public class Script : MonoBehaviour
		{
			public readonly List<int> frames = new List<int>();
			public void Called(MQSBFrameController story) { frames.Add(story.GetCurrentFrameIndex()); }
		}

		/// <summary>
		/// Without conditions the frame gets no group, so it never moves on by itself. Given
		/// conditions, all of them go into one MQSBTransitionConditionGroup.
		/// </summary>
		static MQSBFrame Frame(params Cond[] conditions)
		{
			MQSBFrame frame = new MQSBFrame();
			if (conditions.Length > 0)
			{
				MQSBTransitionConditionGroup group = new MQSBTransitionConditionGroup();
				group._conditions.AddRange(conditions);
				frame._transitionConditions.Add(group);
			}
			return frame;
		}

		// A frame saying lines of Lines from the first given, each for its duration.
		static MQSBFrame Talk(Cond condition, int firstLine, params float[] durations)
		{
			// Line IDs count up from firstLine, one for each duration. For example, Talk(c, 1, 2f,
			// 1f, 1f) plays IDs 1, 2 and 3 for 2, 1 and 1 seconds.
			MQSBFrame frame = Frame(condition);
			frame._dialogAsset = new TextAsset(Lines);
			for (int i = 0; i < durations.Length; ++i)
			{
				frame._dialogLines.Add(new MQSBFrame.DialogLine { lineID = (firstLine + i).ToString(), duration = durations[i] });
			}
			return frame;
		}

		// A story as a scene holds it: saved at its first frame, which starts with the controller.
		static MQSBFrameController Story(params MQSBFrame[] frames)
		{
			MQSBFrameController story = Make("Story").AddComponent<MQSBFrameController>();
			// Set writes the private fields by name. The two frames let the controller start and
			// enter frame 0.
			Set(story, "_frames", new List<MQSBFrame>(frames));
			Set(story, "_currentFrame", 0);
			Frames(2);
			return story;
		}

		// A story whose first frame waits for the condition.
		static MQSBFrameController Story(Cond condition)
		{
			// The second frame has no condition, so index 1 means the first frame's condition was
			// met.
			return Story(Frame(condition), Frame());
		}

		/// <summary>
		/// An item in the Common time period, with category and index stored as ints; a proxy names
		/// such an item by a key like "Common+Story.RollOfFilm".
		/// </summary>
		static GameObject Item(string name, Transform parent, MQCommonItems.Category category, int index)
		{
			GameObject go = Make(name, parent);
			MQItem item = go.AddComponent<MQItem>();
			item._timePeriod = MQItem.TimePeriod.Common;
			item._category = (int)category;
			item._index = index;
			return go;
		}

		static void Walk(Vector3 position)
		{
			MQPlayer.instance.transform.position = position;
			// Three frames let zone, door and trigger checks see the new position.
			Frames(3);
		}

		static Vector3 ZoneCentre(Zone zone)
		{
			// One unit below the zone component's position.
			return MQZoneManager.instance.GetZoneComponent(zone).transform.position + Vector3.down;
		}

		[Fact]
		public void AMetGroupRunsTheEndOfFrameEventsAndWaitsForTheScriptOrMovesOn()
		{
			Play();
			Script script = Make("Script").AddComponent<Script>();
			// Frame 0 moves on by ForceNext but also has an end-of-frame event. The event runs,
			// recording 0, and the story stays at 0 until NextFrame is called.
			MQSBFrame waits = Frame(new Cond { _type = Cond.Type.ForceNext });
			waits._endOfFrameEvent.Add(new MQSBFrame.FrameEvent { comp = script, method = "Called" });
			MQSBFrameController story = Story(waits, Frame(new Cond { _type = Cond.Type.ForceNext }), Frame());
			Listener listener = story.gameObject.AddComponent<Listener>();
			story.RegisterAllObserver(listener.Hear<MQSBFrameController.Event>);
			Frames(3);
			Assert.Equal(new[] { 0 }, script.frames);
			Assert.Equal(0, story.GetCurrentFrameIndex());

			// NextFrame leaves frame 0. Frame 1's ForceNext has no event, so within two frames the
			// story reaches 2 by itself.
			story.NextFrame();
			Frames(2);
			Assert.Equal(2, story.GetCurrentFrameIndex());
			// NextFrame on the last frame finishes the story, and the last event observers hear is
			// AllFramesEnded.
			story.NextFrame();
			Assert.True(story.HasFinished());
			Assert.Equal(MQSBFrameController.Event.AllFramesEnded, listener.heard.Last());
		}

		[Fact]
		public void TimerConditionIsMetWhenItsTimeIsUp()
		{
			Play();
			MQSBFrameController story = Story(new Cond { _type = Cond.Type.Timer, _timerTime = 1f });
			// 0.9 seconds of a 1 second timer leave frame 0; passing 1 second moves to frame 1.
			Host.Run(0.9f);
			Assert.Equal(0, story.GetCurrentFrameIndex());
			Host.Run(0.2f);
			Assert.Equal(1, story.GetCurrentFrameIndex());
		}

		[Fact]
		public void DialogConditionWaitsForTheFramesOwnLinesEvenWhenTheyCutOffTheLastFrames()
		{
			Play();
			Text subtitle = MQGameManager.instance.uiManager.subtitleText;
			// The timer moves to frame 1 at 1 second, cutting off frame 0's 3 second line. Frame
			// 1's 2 second line started near 1 second, so at 2.6 seconds it is still playing and
			// the frame waits. At 3.3 seconds it has ended, and the story reaches 2.
			MQSBFrameController story = Story(Talk(new Cond { _type = Cond.Type.Timer, _timerTime = 1f }, 1, 3f), Talk(new Cond { _type = Cond.Type.Dialog }, 2, 2f), Frame());
			Host.Run(1.1f);
			Assert.Equal(1, story.GetCurrentFrameIndex());
			Assert.Equal("Rose: Hello, Lisa", subtitle.text);
			Host.Run(1.5f);
			Assert.Equal(1, story.GetCurrentFrameIndex());
			Host.Run(0.7f);
			Assert.Equal(2, story.GetCurrentFrameIndex());
		}

		[Fact]
		public void ZoneChangeConditionsFollowThePlayer()
		{
			Play();
			MQSBFrameController entered = Story(new Cond { _type = Cond.Type.ZoneChange, _zone = Zone.F1_LivingRoom, _zoneChange = Cond.ZoneChange.Entered });
			MQSBFrameController inside = Story(new Cond { _type = Cond.Type.ZoneChange, _zone = Zone.F1_Hallway, _zoneChange = Cond.ZoneChange.Inside });
			MQSBFrameController notInside = Story(new Cond { _type = Cond.Type.ZoneChange, _zone = Zone.F1_Hallway, _zoneChange = Cond.ZoneChange.NotInside });
			// Inside the hallway is met at once and moves on, so the player starts there; Entered
			// for the living room and NotInside for the hallway wait.
			Assert.Equal(new[] { 0, 1, 0 }, new[] { entered, inside, notInside }.Select(s => s.GetCurrentFrameIndex()));

			// Walking into the living room meets Entered and leaves the hallway, which meets
			// NotInside.
			Walk(ZoneCentre(Zone.F1_LivingRoom));
			Assert.Equal(new[] { 1, 1, 1 }, new[] { entered, inside, notInside }.Select(s => s.GetCurrentFrameIndex()));
		}

		[Fact]
		public void DoorZoneConditionIsMetWhenThePlayerStepsIntoTheDoorway()
		{
			Play();
			// A trigger box 3 units along X from the player, tagged as a living-room door zone.
			GameObject doorway = Make("Doorway", null, MQPlayer.instance.transform.position + new Vector3(3f, 0f, 0f));
			doorway.AddComponent<BoxCollider>().isTrigger = true;
			doorway.AddComponent<MQDoorZone>()._zone = MQDoorZoneManager.DoorZone.F1_LivingRoom_Outside;
			MQSBFrameController story = Story(new Cond { _type = Cond.Type.DoorZoneChange, _doorZone = MQDoorZoneManager.DoorZone.F1_LivingRoom_Outside });
			Assert.Equal(0, story.GetCurrentFrameIndex());

			// Stepping onto the doorway meets the DoorZoneChange condition.
			Walk(doorway.transform.position);
			Assert.Equal(1, story.GetCurrentFrameIndex());
		}

		[Fact]
		public void ObjectStateConditionWaitsForAStateOrItsEnd()
		{
			Play();
			MQLight lamp = Make("Lamp").AddComponent<MQLight>();
			// _stateMachine names the component type as a string, and _state is the enum value as
			// an int. NotState is met once the lamp is not in that state.
			MQSBFrameController has = Story(new Cond { _type = Cond.Type.ObjectState, _stateObject = lamp.gameObject, _stateMachine = "MQLight", _state = (int)LightState.On });
			MQSBFrameController hasNot = Story(new Cond { _type = Cond.Type.ObjectState, _stateObject = lamp.gameObject, _stateMachine = "MQLight", _state = (int)LightState.Off, _stateMode = Cond.ObjectState.NotState });
			Assert.Equal(new[] { 0, 0 }, new[] { has, hasNot }.Select(s => s.GetCurrentFrameIndex()));

			// Turning the lamp On meets both conditions within one frame.
			lamp.activeState = LightState.On;
			Frames(1);
			Assert.Equal(new[] { 1, 1 }, new[] { has, hasNot }.Select(s => s.GetCurrentFrameIndex()));
		}

		[Fact]
		public void GlobalTimeConditionWaitsForTheClock()
		{
			Play();
			MQGlobalTime clock = MQGlobalTime.instance;
			clock.SetTime(new MQTime { Day = 1, Hour = 8 });
			MQSBFrameController story = Story(new Cond { _type = Cond.Type.GlobalTime, _targetTime = new MQTime { Day = 1, Hour = 9 } });
			// Skipping to 8:59 stops a minute short of the 9:00 target, so frame 0 stays.
			clock.SkipToTime(new MQTime { Day = 1, Hour = 8, Minute = 59 }, true, 60000f);
			Host.Run(2f);
			Assert.Equal(0, story.GetCurrentFrameIndex());

			clock.SkipToTime(new MQTime { Day = 1, Hour = 9 }, true, 60000f);
			Host.Run(1f);
			Assert.Equal(1, story.GetCurrentFrameIndex());
		}

		[Fact]
		public void PlacementConditionsWaitForTheReceivable()
		{
			Play();
			Transform eyes = Camera.main.transform;
			// The tray is 1.5 units ahead of the camera. With _objectLimit 1 and the film as the
			// only acceptable object, placing the film meets all three placement actions.
			GameObject tray = Make("Tray", null, eyes.position + eyes.forward * 1.5f);
			tray.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
			MQReceivableBehaviour receivable = tray.AddComponent<MQReceivableBehaviour>();
			receivable._objectLimit = 1;
			GameObject film = Make("Film");
			receivable._acceptableObjects = new[] { film };
			// The pocket object is dropped and the film put in hand, so that pressing Space places
			// the film on the tray.
			MQPocketObject.instance.Drop();
			MQPlayerHands.instance.addToHand(film);
			MQSBFrameController[] stories =
			{
				Story(new Cond { _type = Cond.Type.Placement, _receivable = receivable, _receivableAction = Cond.ReceivableAction.AnythingPlaced }),
				Story(new Cond { _type = Cond.Type.Placement, _receivable = receivable, _receivableAction = Cond.ReceivableAction.RecievableFull }),
				Story(new Cond { _type = Cond.Type.Placement, _receivable = receivable, _receivableAction = Cond.ReceivableAction.AllAcceptable })
			};
			Assert.Equal(new[] { 0, 0, 0 }, stories.Select(s => s.GetCurrentFrameIndex()));

			// Just after Space nothing is met. The placement completes within the next 0.6
			// seconds, leaving the film under the tray.
			Press(KeyCode.Space);
			Assert.Equal(new[] { 0, 0, 0 }, stories.Select(s => s.GetCurrentFrameIndex()));
			Host.Run(0.6f);
			Assert.Equal(tray.transform, film.transform.parent);
			Assert.Equal(new[] { 1, 1, 1 }, stories.Select(s => s.GetCurrentFrameIndex()));
		}

		[Fact]
		public void ZoneTimePeriodConditionWaitsForTheRoom()
		{
			Play();
			MQSBFrameController story = Story(new Cond { _type = Cond.Type.ZoneTimePeriod, _zoneToCheckTimePeriod = Zone.F3_Study, _zoneTimePeriod = MQZoneManager.TimePeriod.Past1958 });
			Assert.Equal(0, story.GetCurrentFrameIndex());

			// Setting the study's period meets the condition within a second.
			MQZoneManager.instance.GetZoneComponent(Zone.F3_Study).activeState = MQZoneManager.TimePeriod.Past1958;
			Host.Run(1f);
			Assert.Equal(1, story.GetCurrentFrameIndex());
		}

		[Fact]
		public void TriggerByFrameWaitsForAnotherStoryToPostTheFrame()
		{
			Play();
			// The condition waits for the story with this _storyID to reach the frame named by
			// _triggerFrameName.
			MQSBFrameController story = Story(new Cond { _type = Cond.Type.TriggerByFrame, _storyID = MQSBStoryManager.StoryID.MovingIn, _triggerFrameName = "Started" });
			MQSBFrameController other = Story(new MQSBFrame { _frameName = "Initial" }, new MQSBFrame { _frameName = "Started" });
			other._storyID = MQSBStoryManager.StoryID.MovingIn;
			Assert.Equal(0, story.GetCurrentFrameIndex());

			// Moving the other story to its Started frame meets the condition one frame later.
			other.NextFrame();
			Frames(1);
			Assert.Equal(1, story.GetCurrentFrameIndex());
		}

		[Fact]
		public void FramesRestoreWhatTheyRecordedAndCallTheirStartEvents()
		{
			Play();
			GameObject room = Make("Room");
			GameObject shelf = Make("Shelf", room.transform, new Vector3(1f, 0f, 0f));
			GameObject table = Make("Table", room.transform, new Vector3(5f, 0f, 0f));
			GameObject vase = Make("Vase", shelf.transform, new Vector3(1f, 1f, 0f));
			MQLight lamp = Make("Lamp", room.transform).AddComponent<MQLight>();
			MQCharacter rose = Make("Rose", room.transform).AddComponent<MQCharacter>();
			Animator animator = rose.gameObject.AddComponent<Animator>();
			Script script = Make("Script").AddComponent<Script>();
			Frames(1);
			MQSBFrame first = Frame();
			MQSBFrame second = Frame();
			GameObject rug = Make("Rug");
			GameObject[] recorded = { vase, lamp.gameObject, rose.gameObject, rug };
			// Each object is snapshotted into first as it starts, then changed. It is snapshotted
			// again into second, with first passed as the earlier frame.
			foreach (GameObject go in recorded) first.SnapshotObject(go, null, false);
			vase.transform.SetParent(table.transform, false);
			vase.transform.localPosition = new Vector3(0f, 2f, 0f);
			vase.SetActive(false);
			lamp.activeState = LightState.On;
			rose._animationName = "Sitting";
			rug.transform.position = new Vector3(0f, 0f, 2f);
			foreach (GameObject go in recorded) second.SnapshotObject(go, first, false);
			second._startOfFrameEvent.Add(new MQSBFrame.FrameEvent { comp = script, method = "Called" });

			// Entering frame 0 puts every recorded value back: the vase under the shelf, active,
			// at (1, 1, 0), the lamp Off and the rug at the origin. The start event belongs to
			// frame 1 only.
			MQSBFrameController story = Story(first, second);
			Assert.Equal(shelf.transform, vase.transform.parent);
			Assert.Equal(new Vector3(1f, 1f, 0f), vase.transform.position);
			Assert.True(vase.activeSelf);
			Assert.Equal(LightState.Off, lamp.activeState);
			Assert.Equal(Vector3.zero, rug.transform.position);
			Assert.Empty(script.frames);

			// Entering frame 1 applies the second snapshots. The vase goes under the table at
			// local (0, 2, 0), which is (5, 2, 0) in the world; the animation name reaches the
			// Animator; the rug moves; and the start event records index 1.
			story.NextFrame();
			Frames(1);
			Assert.Equal(table.transform, vase.transform.parent);
			Assert.Equal(new Vector3(5f, 2f, 0f), vase.transform.position);
			Assert.False(vase.activeSelf);
			Assert.Equal(LightState.On, lamp.activeState);
			Assert.Equal("Sitting", animator.currentStateName);
			Assert.Equal(new Vector3(0f, 0f, 2f), rug.transform.position);
			Assert.Equal(new[] { 1 }, script.frames);
		}

		[Fact]
		public void AProxyStandsInForAnItemOfAnotherSceneAndTheItemTakesItsChanges()
		{
			Play();
			GameObject drawer = Make("Drawer", null, new Vector3(3f, 1f, 2f));
			GameObject film = null;
			// The real item is built under the drawer at (3, 1, 2) through Host.Build, with a
			// category and index that match the proxy's _itemKey.
			Host.Build(() => film = Item("Film", drawer.transform, MQCommonItems.Category.Story, (int)MQCommonItems.Story.RollOfFilm));
			MQSBFrameController story = Make("Story").AddComponent<MQSBFrameController>();
			MQSBProxyObject proxy = Make("Film Proxy", story.transform).AddComponent<MQSBProxyObject>();
			proxy._itemKey = "Common+Story.RollOfFilm";
			GameObject clone = Make("Film", proxy.transform);
			proxy._proxyObjectClone = clone;
			MQSBFrame first = Frame();
			MQSBFrame second = Frame();
			first.SnapshotObject(clone, null, true);
			clone.transform.localPosition = new Vector3(0f, 0.5f, 0f);
			clone.SetActive(false);
			second.SnapshotObject(clone, first, true);
			// The clone is reset so that the asserts below show what the story applied, not the
			// edits.
			clone.transform.localPosition = Vector3.zero;
			clone.SetActive(true);
			Set(story, "_frames", new List<MQSBFrame> { first, second });
			Set(story, "_currentFrame", 0);
			Frames(2);
			// At frame 0 the clone is inactive even though its first snapshot had it active, and
			// the proxy sits at the real item's position.
			Assert.False(clone.activeSelf);
			Assert.Equal(drawer.transform.position, proxy.transform.position);

			// Frame 1's snapshot of the clone is applied to the real item. Local (0, 0.5, 0) under
			// the drawer at (3, 1, 2) gives (3, 1.5, 2), and the item is deactivated.
			story.NextFrame();
			Frames(1);
			Assert.Equal(drawer.transform, film.transform.parent);
			Assert.Equal(new Vector3(3f, 1.5f, 2f), film.transform.position);
			Assert.False(film.activeSelf);
		}

		[Fact]
		public void LinesShowInTurnAsSubtitlesThatFollowTheSpeakerThenClear()
		{
			Play();
			Transform eyes = Camera.main.transform;
			GameObject rose = null;
			Host.Build(() => rose = Item("Rose", null, MQCommonItems.Category.Characters, (int)MQCommonItems.Characters.Rose));
			rose.transform.position = eyes.position + eyes.forward * 3f;
			Text subtitle = MQGameManager.instance.uiManager.subtitleText;
			MQSubtitleManager subtitles = MQSubtitleManager.instance;
			Story(Talk(new Cond { _type = Cond.Type.Dialog }, 1, 2f, 1f, 1f), Frame());
			// The first speaker is not placed in the scene, and the line is shown centred with the
			// speaker as "Dad".
			Assert.Equal("Dad: Welcome home.", subtitle.text);
			Assert.Equal(SubtitlePosition.CenterOfScreen, subtitles.activeState);

			// 2.05 seconds passes the first line's 2 seconds. The second speaker is the item
			// placed 3 units ahead, so the subtitle sits on the character.
			Host.Run(2.05f);
			Assert.Equal("Rose: Hello, Lisa", subtitle.text);
			Assert.Equal(SubtitlePosition.OnCharacter, subtitles.activeState);
			// Ten units to the camera's right takes the speaker out of view, and the subtitle
			// moves to the right of the screen.
			rose.transform.position += eyes.right * 10f;
			Frames(1);
			Assert.Equal(SubtitlePosition.RightOfScreen, subtitles.activeState);

			Host.Run(1.1f);
			Assert.Equal("Lisa: Hi.", subtitle.text);
			Assert.Equal(SubtitlePosition.CenterOfScreen, subtitles.activeState);
			// After the third 1 second line the text is empty and the subtitle goes OffScreen.
			Host.Run(1.1f);
			Assert.Equal("", subtitle.text);
			Assert.Equal(SubtitlePosition.OffScreen, subtitles.activeState);
		}

		[Fact]
		public void StopDialogEndsTheLinesEarly()
		{
			Play();
			Text subtitle = MQGameManager.instance.uiManager.subtitleText;
			MQSBFrameController story = Story(Talk(new Cond { _type = Cond.Type.Dialog }, 1, 2f, 2f), Frame());
			Host.Run(0.5f);
			// Stopping 0.5 seconds into the first of two 2 second lines meets the Dialog
			// condition: the story is at frame 1 one frame later, and the text is empty by 2
			// seconds after that.
			story.StopDialog();
			Frames(1);
			Assert.Equal(1, story.GetCurrentFrameIndex());
			Host.Run(2f);
			Assert.Equal("", subtitle.text);
		}

		/// <summary>
		/// Records each listener callback as a word, in the order called.
		/// </summary>
		public class Heard : MQiDialogueListener
		{
			public readonly List<string> heard = new List<string>();
			public void DialogueHasStarted() { heard.Add("started"); }
			public void DialogueHasEnded() { heard.Add("ended"); }
			public void DialogueLineBeingShown(float speed) { heard.Add("shown"); }
			public void DialogueLineIsFullyVisible() { heard.Add("visible"); }
			public void DialogueLineBeingHidden(float speed) { heard.Add("hiding"); }
			public void DialogueLineNoLongerVisible() { heard.Add("gone"); }
		}

		[Fact]
		public void InspectorTextFadesEachLineInHoldsItAndFadesOutTellingItsListeners()
		{
			Play();
			Text label = MQInspectorTextBehaviour.instance.GetComponent<Text>();
			Heard heard = new Heard();
			MQInspectorTextBehaviour.instance.RegisterDialogueListener(heard);
			// Two lines at speed 1. At 1 second "One" is partly faded in, and by 2.5 seconds it is
			// fully visible. By 7 seconds "Two" has faded out, and the whole listener sequence has
			// run once, ending with "ended".
			MQInspectorTextBehaviour.DisplayMultipleDialogues(new[] { "One", "Two" }, 1f);
			Host.Run(1f);
			Assert.Equal("One", label.text);
			Assert.InRange(label.color.a, 0.2f, 0.8f);
			Host.Run(1.5f);
			Assert.Equal(1f, label.color.a);
			Assert.Equal(new[] { "started", "shown", "visible" }, heard.heard);

			Host.Run(4.5f);
			Assert.Equal("Two", label.text);
			Assert.Equal(0f, label.color.a);
			Assert.Equal(new[] { "started", "shown", "visible", "hiding", "gone", "shown", "visible", "hiding", "gone", "ended" }, heard.heard);

			// a line asked for while another is held waits until that one has faded out
			MQInspectorTextBehaviour.DisplayDialogue("Three", 1f);
			Host.Run(2.5f);
			// "Three" was shown 2.5 seconds ago and is held at full alpha; "Four" is asked for
			// now.
			MQInspectorTextBehaviour.DisplayDialogue("Four", 1f);
			Host.Run(0.3f);
			// 0.3 seconds later "Three" is still shown at full alpha.
			Assert.Equal("Three", label.text);
			Assert.Equal(1f, label.color.a);
			Host.Run(2.7f);
			// By 3 seconds after the request, "Four" has replaced it and is fully visible.
			Assert.Equal("Four", label.text);
			Assert.Equal(1f, label.color.a);
		}

		[Fact]
		public void CharactersPoseAndAreFoundAsSpeakersThroughTheInventory()
		{
			Play();
			GameObject rose = null;
			GameObject john = null;
			Host.Build(() =>
			{
				rose = Item("Rose", null, MQCommonItems.Category.Characters, (int)MQCommonItems.Characters.Rose);
				rose.AddComponent<Animator>();
				rose.AddComponent<BoxCollider>();
				Make("Body", rose.transform, new Vector3(0f, 1f, 0f)).AddComponent<SkinnedMeshRenderer>();
				MQCharacter character = rose.AddComponent<MQCharacter>();
				character._animationName = "Sitting";
				GameObject family = Make("Family");
				family.AddComponent<MQItemEnabler>();
				john = Item("John", family.transform, MQCommonItems.Category.Characters, (int)MQCommonItems.Characters.John);
				john.SetActive(false);
			});
			// a story frame restores the pose before the character's Start
			((MQSBTrackableCallback)rose.GetComponent<MQCharacter>()).TrackableFieldUpdated("_animationName", "Sitting");
			// Two frames let the character start.
			Frames(2);
			Animator animator = rose.GetComponent<Animator>();
			Assert.Equal("Sitting", animator.currentStateName);
			// The pose named by _animationName is played and held at speed 0.
			Assert.Equal(0f, animator.speed);
			// The BoxCollider's centre matches the bounds centre of the SkinnedMeshRenderer on the
			// child one unit up.
			Assert.Equal(rose.GetComponentInChildren<SkinnedMeshRenderer>().bounds.center, rose.GetComponent<BoxCollider>().bounds.center);
			// GetCharacter finds the placed character, and also the other one that is inactive
			// under an MQItemEnabler. It returns null for a character that was never built.
			Assert.Same(rose, MQCharacter.GetCharacter(MQCharacter.Character.Rose));
			Assert.Same(john, MQCharacter.GetCharacter(MQCharacter.Character.John));
			Assert.Null(MQCharacter.GetCharacter(MQCharacter.Character.Lisa));
		}
	}
}
