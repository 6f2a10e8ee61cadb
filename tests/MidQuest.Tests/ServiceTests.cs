/*
 * Checks single components inside the simulated `World`: the input manager's menu action,
 * sub-scene loading, the fading text label and the heart-beat sound. Each test builds only the
 * objects it needs with `Make` or `AddComponent`, then advances time with `Frames`, `Press` or
 * `Host.Run` and asserts on what changed. `MenuListener` records the menu actions it hears, and
 * `Loader` runs a sub-scene load as a coroutine so the test can see when it finishes.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MidQuest.Tests
{
	public class ServiceTests : World
	{
		public class MenuListener : MonoBehaviour
		{
			/// <summary>
			/// Action names in the order they arrive; the test asserts on its count.
			/// </summary>
			public readonly List<string> heard = new List<string>();
			public bool consume;

			public bool OnMenuAction(TTInputManager.Action action)
			{
				heard.Add(action.name);
				// Returning true keeps the action from reaching observers registered earlier than
				// this one.
				return consume;
			}
		}

		[Fact]
		public void MenuActionReachesItsObserversOncePerPressNewestFirst()
		{
			Make("Input").AddComponent<TTInputManager>();
			MQUIControls.CreateAndRegisterControls();
			MenuListener first = Make("First").AddComponent<MenuListener>();
			MenuListener second = Make("Second").AddComponent<MenuListener>();
			TTInputManager.RegisterPersistant(MQUIControls.Action, first.OnMenuAction);

			// Return is held for five frames and then released, which must count as one press
			// rather than one per frame.
			Input.Hold(KeyCode.Return, true);
			Frames(5);
			Input.Hold(KeyCode.Return, false);
			Frames(1);
			Assert.Single(first.heard);

			second.consume = true;
			TTInputManager.RegisterPersistant(MQUIControls.Action, second.OnMenuAction);
			// The second listener was registered later and consumes the action, so it hears Space
			// first and the first listener's count stays at one.
			Press(KeyCode.Space);
			Assert.Single(first.heard);
			Assert.Single(second.heard);

			// The snapshot is taken before everything is disabled, so restoring it turns the menu
			// action back on.
			Dictionary<string, bool> snapshot = TTInputManager.instance.SnapshotActionsState();
			TTInputManager.instance.EnableAllActions(false);
			Press(KeyCode.Return);
			Assert.Single(second.heard);

			TTInputManager.instance.RestoreActionsState(snapshot);
			Press(KeyCode.Return);
			Assert.Equal(2, second.heard.Count);
		}

		[Fact]
		public void SubScenesLoadWithTheirChildrenAndUnload()
		{
			// Each registered scene builds one named root object when it loads, so
			// `GameObject.Find` on these names shows whether the scene is loaded.
			Host.AddScene("Scenes/Hall [S]", () => Make("Hall Floor"));
			Host.AddScene("Scenes/Cupboard [S]", () => Make("Cupboard Shelf"));
			TTSubScene hall = null;
			TTSubScene auto = null;
			Host.Build(() =>
			{
				hall = SubScene(Make("Hall"), "Hall [S]");
				// Cupboard is a child of Hall, so loading Hall's children also brings in the
				// cupboard scene.
				SubScene(Make("Cupboard", hall.transform), "Cupboard [S]");
				auto = SubScene(Make("Auto"), "Cupboard [S]");
				auto._runtimeLoad = TTSubScene.RuntimeLoadSettings.LoadAutomatically;
				// Auto starts inactive, so its automatic load waits until it is activated at the
				// end of the test.
				auto.gameObject.SetActive(false);
			});
			Loader loader = Make("Loader").AddComponent<Loader>();

			loader.StartCoroutine(loader.Load(hall));
			// The load has not finished in the frame the coroutine starts.
			Assert.False(hall.HasLoaded());
			Frames(3);
			Assert.True(loader.done);
			Assert.True(hall.HasLoaded());
			// Hall Floor is the only root of the hall scene; Cupboard Shelf is found but is not
			// one of that scene's roots.
			Assert.Equal("Hall Floor", hall.GetRootGameObjects().Single().name);
			Assert.NotNull(GameObject.Find("Cupboard Shelf"));

			hall.Unload();
			Assert.False(hall.HasLoaded());
			Assert.Null(GameObject.Find("Hall Floor"));
			Assert.Null(GameObject.Find("Cupboard Shelf"));

			auto.gameObject.SetActive(true);
			Frames(2);
			Assert.NotNull(GameObject.Find("Cupboard Shelf"));
		}

		static TTSubScene SubScene(GameObject go, string scene)
		{
			TTSubScene sub = go.AddComponent<TTSubScene>();
			// For example, "Hall [S]" gives "Assets/Scenes/Hall [S].unity", which is the
			// registered "Scenes/Hall [S]" with the Assets folder and extension around it.
			Set(sub, "_sceneAssetPath", "Assets/Scenes/" + scene + ".unity");
			Set(sub, "_sceneAssetName", scene);
			return sub;
		}

		public class Loader : MonoBehaviour
		{
			public bool done;
			public System.Collections.IEnumerator Load(TTSubScene scene)
			{
				yield return scene.LoadAdditiveChildren(true);
				// Set only after the yielded load returns, so it is true only if the scene has
				// loaded by then.
				done = scene.HasLoaded();
			}
		}

		[Fact]
		public void FadeTextFadesInAndOutThenRests()
		{
			GameObject label = new GameObject("Label", typeof(RectTransform));
			MQStateFadeText fade = label.AddComponent<MQStateFadeText>();
			Text text = label.GetComponent<Text>();
			// Alpha starts at zero, so fading in has a full range to cover.
			text.color = new Color(1f, 1f, 1f, 0f);
			Frames(1);

			fade.activeState = TextFade.FadeIn;
			Frames(5);
			Assert.InRange(text.color.a, 0.001f, 0.99f);
			Frames(100);
			// After enough frames alpha is exactly 1 and the state returns to None, so the fade
			// ends on its own.
			Assert.Equal(1f, text.color.a);
			Assert.Equal(TextFade.None, fade.activeState);

			fade.activeState = TextFade.FadeOut;
			Frames(100);
			Assert.Equal(0f, text.color.a);
			Assert.Equal(TextFade.None, fade.activeState);
		}

		[Fact]
		public void HeartBeatStartsFadesInAndStopsWhenOff()
		{
			MQHeartBeat heart = Make("Heart").AddComponent<MQHeartBeat>();
			// A one-second fade sets the timing checked below: partway at 0.5 s and full by 1.1 s.
			heart._fadeDuration = 1f;
			Frames(1);
			// `Single` asserts that the component created exactly one event instance in its first
			// frame.
			EventInstance beat = FMODUnity.RuntimeManager.instances.Single();

			heart.activeState = MQHeartBeat.BeatFrequency.Fast;
			Frames(1);
			PLAYBACK_STATE playing;
			beat.getPlaybackState(out playing);
			Assert.Equal(PLAYBACK_STATE.PLAYING, playing);
			// The Speed parameter receives the enum's numeric value as a float.
			Assert.Equal((float)MQHeartBeat.BeatFrequency.Fast, Parameter(beat, "Speed"));
			Host.Run(0.5f);
			Assert.InRange(Parameter(beat, "Volume"), 0.2f, 0.8f);
			Host.Run(0.6f);
			Assert.Equal(1f, Parameter(beat, "Volume"));

			// Switching off fades the volume to zero over the same duration and then stops
			// playback.
			heart.activeState = MQHeartBeat.BeatFrequency.Off;
			Host.Run(1.1f);
			beat.getPlaybackState(out playing);
			Assert.Equal(0f, Parameter(beat, "Volume"));
			Assert.Equal(PLAYBACK_STATE.STOPPED, playing);
		}

		static float Parameter(EventInstance instance, string name)
		{
			float value;
			// The call's result is ignored, and the value is returned as read.
			instance.getParameterValue(name, out value);
			return value;
		}
	}
}
