// Stand-in for InControl's InputManager, InputDevice and TwoAxisInputControl: there is no gamepad, the only device is InputDevice.Null (keyboard and mouse are read through the bindings).
using UnityEngine;

namespace InControl
{
	public static class InputManager
	{
		public static InputDevice ActiveDevice
		{
			get { return InputDevice.Null; }
		}
	}

	public class InputDevice
	{
		public static readonly InputDevice Null = new InputDevice("None");

		readonly string _name;
		readonly TwoAxisInputControl _leftStick = new TwoAxisInputControl();

		public InputDevice(string name)
		{
			_name = name;
		}

		public string Name
		{
			get { return _name; }
		}

		public TwoAxisInputControl LeftStick
		{
			get { return _leftStick; }
		}

		// The stand-in device has no physical controls: every control reads zero.
		internal float GetControlValue(InputControlType control)
		{
			return 0.0f;
		}
	}

	public class TwoAxisInputControl
	{
		float _x;
		float _y;

		public float X
		{
			get { return _x; }
		}

		public float Y
		{
			get { return _y; }
		}

		public static implicit operator Vector3(TwoAxisInputControl control)
		{
			return new Vector3(control.X, control.Y, 0.0f);
		}
	}
}
