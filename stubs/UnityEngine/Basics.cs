// Stand-in for UnityEngine's small services: Time, Debug, Application, Cursor, Input (a stand-in keyboard and mouse), LayerMask, the script attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static float _time, _unscaledTime, _deltaTime, _fixedTime;
		static int _frameCount;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.3333333f;

		public static float time { get { return Host._inFixedStep ? _fixedTime : _time; } }
		public static float deltaTime { get { return Host._inFixedStep ? fixedDeltaTime : _deltaTime; } }
		public static float unscaledTime { get { return _unscaledTime; } }
		public static float fixedTime { get { return _fixedTime; } }
		/// <summary>
		/// This moves only when a frame begins, so it stays the same for the whole frame, while
		/// Unity's reads the real clock and advances within a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return _unscaledTime; } }
		public static int frameCount { get { return _frameCount; } }

		internal static void ResetClock()
		{
			_time = _unscaledTime = _deltaTime = _fixedTime = 0f;
			_frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}

		internal static void BeginFrame(float dt)
		{
			_frameCount++;
			_unscaledTime += dt;
			_deltaTime = Mathf.Min(dt, maximumDeltaTime) * timeScale;
			_time += _deltaTime;
		}

		internal static void BeginFixedStep() { _fixedTime += fixedDeltaTime; }
	}

	public enum LogType { Error, Warning, Log, Exception }

	public static class Debug
	{
		static void Write(LogType type, string text)
		{
			string line = (type == LogType.Log ? "Log" : type.ToString()) + ": " + text;
			Host.log.Add(line);
			Console.WriteLine(line);
			Host.RaiseLogged(line);
		}

		public static void Log(object message) { Write(LogType.Log, Convert.ToString(message)); }
		/// <summary>
		/// The context is dropped, while Unity's Console uses it to point at the object.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Convert.ToString(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(LogType.Error, Convert.ToString(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public static class Application
	{
		/// <summary>
		/// This is always true here, while Unity's is false in the editor outside Play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }

		public static void Quit()
		{
			Host.quitRequested = true;
			// OnApplicationQuit goes at once, within this call, to every live script, and Host.Run
			// stops before the next frame, while Unity's player quits after the current frame and
			// the editor ignores Quit.
			foreach (MonoBehaviour b in Host.All<MonoBehaviour>()) Host.Send(b, "OnApplicationQuit");
		}
	}

	public enum CursorLockMode { None, Locked }

	public static class Cursor
	{
		public static bool visible = true;
		public static CursorLockMode lockState = CursorLockMode.None;
	}

	public enum KeyCode
	{
		Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input
	{
		static HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static HashSet<KeyCode> _previous = new HashSet<KeyCode>();
		static HashSet<KeyCode> _holds = new HashSet<KeyCode>();
		static HashSet<KeyCode> _presses = new HashSet<KeyCode>();
		static Vector2 _mouse, _nextMouse;

		// stand-in only: the host's and tests' hands on the keyboard and mouse
		public static void Press(KeyCode key) { _presses.Add(key); }
		public static void Hold(KeyCode key, bool held) { if (held) _holds.Add(key); else _holds.Remove(key); }
		public static void MoveMouse(float dx, float dy) { _nextMouse += new Vector2(dx, dy); }
		public static bool GetKeyPrevious(KeyCode key) { return _previous.Contains(key); }

		internal static void ResetDevices()
		{
			_held.Clear();
			_previous.Clear();
			_holds.Clear();
			_presses.Clear();
			_mouse = _nextMouse = Vector2.zero;
		}

		internal static void BeginFrame()
		{
			_held = new HashSet<KeyCode>(_holds.Concat(_presses));
			_presses.Clear();
			_mouse = _nextMouse;
			_nextMouse = Vector2.zero;
		}

		internal static void EndFrame() { _previous = new HashSet<KeyCode>(_held); }

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _held.Contains(key) && !_previous.Contains(key); }

		public static float GetAxisRaw(string axis)
		{
			switch (axis)
			{
				case "Mouse X": return _mouse.x;
				case "Mouse Y": return _mouse.y;
				// Any other axis reads 0 here, while Unity throws ArgumentException for an axis
				// not set up in its Input Manager.
				default: return 0f;
			}
		}
	}

	public struct LayerMask
	{
		static readonly string[] sLayers = new string[32];

		static LayerMask()
		{
			string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Player Reach", "Trigger Collider", "Invisible", "House Structure", "Doors", "Unseen Raycast", "Pickupable Camera" };
			for (int i = 0; i < names.Length; ++i) sLayers[i] = names[i];
		}

		int _mask;

		public int value { get { return _mask; } set { _mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask._mask; }

		public static int NameToLayer(string layerName) { return Array.IndexOf(sLayers, string.IsNullOrEmpty(layerName) ? "\0" : layerName); }
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
		public string oldName { get; private set; }
	}
}

namespace UnityEngine
{
	// Immediate-mode GUI: nothing is drawn and nothing is clicked (OnGUI is not sent).
	public static class GUI
	{
		public static void Box(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
	}
}
