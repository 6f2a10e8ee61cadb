using System;
using System.Collections.Generic;
using MidQuest.Play;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in holds static world state: tests run one at a time, each in an empty world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MidQuest.Tests
{
	public abstract class World
	{
		/// <summary>
		/// This clears the static world before each test.
		/// </summary>
		protected World() { Host.Reset(); }

		protected static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.position = position;
			return go;
		}

		// Loads the game scene as the start does and runs frames until the main menu is up.
		protected static MQGameManager Boot(MQGameManager.Mode mode = MQGameManager.Mode.Sandbox)
		{
			GameScene.Register(mode);
			SceneManager.LoadScene(0);
			// The instance is checked first because the manager does not exist until the scene has
			// loaded.
			return RunUntil(() => MQGameManager.instance && MQGameManager.instance.uiManager.currentMenuID == "MainMenu");
		}

		// Boots and starts the game (as the intro does at its end); the player is in control in the first floor's hallway.
		protected static MQGameManager Play(MQGameManager.Mode mode = MQGameManager.Mode.Sandbox)
		{
			MQGameManager game = Boot(mode);
			game.StartGame();
			// A null menu ID means no menu is open. One more second of frames runs before the test
			// acts.
			RunUntil(() => game.uiManager.currentMenuID == null);
			Host.Run(1f);
			return game;
		}

		protected static MQGameManager RunUntil(Func<bool> done, float seconds = 30f)
		{
			// One step is 1/60 s, so the default of 30 s allows up to 1800 frames. The assert
			// makes a timeout fail the test instead of returning quietly.
			for (float t = 0f; t < seconds && !done(); t += 1f / 60f) Host.Frame();
			Assert.True(done(), "timed out");
			return MQGameManager.instance;
		}

		protected static void Frames(int count)
		{
			for (int i = 0; i < count; ++i) Host.Frame();
		}

		// Sets a serialized field as the scene would (private ones too).
		protected static void Set(object target, string field, object value)
		{
			// DeclaredOnly finds only fields declared on that exact type, so the loop walks the
			// base types to reach private fields of a base class. An unknown name throws, so a
			// misspelt field fails the test.
			for (System.Type t = target.GetType(); t != null; t = t.BaseType)
			{
				System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new System.ArgumentException(field);
		}

		protected static void Press(KeyCode key)
		{
			Input.Press(key);
			// Two frames follow the press, so callers can assert its effect right away.
			Host.Frame();
			Host.Frame();
		}
	}

	// Hears what a game class tells its observers (observers must be MonoBehaviour methods).
	public class Listener : MonoBehaviour
	{
		public readonly List<object> heard = new List<object>();
		/// <summary>
		/// This is the value HearAndConsume returns to the observed class.
		/// </summary>
		public bool consume;

		public void Hear<T>(T e) { heard.Add(e); }
		public bool HearAndConsume<T>(T e) { heard.Add(e); return consume; }
	}
}
