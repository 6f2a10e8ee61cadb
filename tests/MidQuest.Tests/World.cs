using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in holds static world state: tests run one at a time, each in an empty world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MidQuest.Tests
{
	public abstract class World
	{
		protected World() { Host.Reset(); }

		protected static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.position = position;
			return go;
		}

		protected static void Frames(int count)
		{
			for (int i = 0; i < count; ++i) Host.Frame();
		}

		// Sets a serialized field as the scene would (private ones too).
		protected static void Set(object target, string field, object value)
		{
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
			Host.Frame();
			Host.Frame();
		}
	}

	// Hears what a game class tells its observers (observers must be MonoBehaviour methods).
	public class Listener : MonoBehaviour
	{
		public readonly List<object> heard = new List<object>();
		public bool consume;

		public void Hear<T>(T e) { heard.Add(e); }
		public bool HearAndConsume<T>(T e) { heard.Add(e); return consume; }
	}
}
