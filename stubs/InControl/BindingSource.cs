// Stand-in for InControl's binding sources: KeyBindingSource and MouseBindingSource read the engine stand-in's keyboard and mouse, DeviceBindingSource reads the (absent) gamepad.
using System;
using UnityEngine;

namespace InControl
{
	public class BindingListenOptions
	{
	}

	public abstract class BindingSource : InputControlSource
	{
		public abstract float GetValue(InputDevice inputDevice);

		// Value in the previous frame.
		internal abstract float GetPreviousValue(InputDevice inputDevice);

		public virtual bool GetState(InputDevice inputDevice)
		{
			return GetValue(inputDevice) > 0.0f;
		}

		internal virtual bool GetPreviousState(InputDevice inputDevice)
		{
			return GetPreviousValue(inputDevice) > 0.0f;
		}
	}

	public class KeyBindingSource : BindingSource
	{
		readonly KeyCode _keyCode;

		public KeyBindingSource(Key key)
		{
			// The KeyCode of the same name is found, so a Key with no such KeyCode throws
			// ArgumentException here, while InControl's binding keeps the Key itself.
			_keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), key.ToString());
		}

		public override float GetValue(InputDevice inputDevice)
		{
			return Input.GetKey(_keyCode) ? 1.0f : 0.0f;
		}

		internal override float GetPreviousValue(InputDevice inputDevice)
		{
			return Input.GetKeyPrevious(_keyCode) ? 1.0f : 0.0f;
		}
	}

	public class MouseBindingSource : BindingSource
	{
		readonly Mouse _control;

		public MouseBindingSource(Mouse mouseControl)
		{
			_control = mouseControl;
		}

		public override float GetValue(InputDevice inputDevice)
		{
			switch (_control)
			{
				case Mouse.LeftButton: return Input.GetKey(KeyCode.Mouse0) ? 1.0f : 0.0f;
				case Mouse.RightButton: return Input.GetKey(KeyCode.Mouse1) ? 1.0f : 0.0f;
				case Mouse.MiddleButton: return Input.GetKey(KeyCode.Mouse2) ? 1.0f : 0.0f;
				case Mouse.PositiveX: return Math.Max(0.0f, Input.GetAxisRaw("Mouse X"));
				case Mouse.NegativeX: return Math.Max(0.0f, -Input.GetAxisRaw("Mouse X"));
				case Mouse.PositiveY: return Math.Max(0.0f, Input.GetAxisRaw("Mouse Y"));
				case Mouse.NegativeY: return Math.Max(0.0f, -Input.GetAxisRaw("Mouse Y"));
			}
			return 0.0f;
		}

		// Mouse movement is not remembered across frames: its previous value counts as zero.
		internal override float GetPreviousValue(InputDevice inputDevice)
		{
			switch (_control)
			{
				case Mouse.LeftButton: return Input.GetKeyPrevious(KeyCode.Mouse0) ? 1.0f : 0.0f;
				case Mouse.RightButton: return Input.GetKeyPrevious(KeyCode.Mouse1) ? 1.0f : 0.0f;
				case Mouse.MiddleButton: return Input.GetKeyPrevious(KeyCode.Mouse2) ? 1.0f : 0.0f;
			}
			return 0.0f;
		}
	}

	public class DeviceBindingSource : BindingSource
	{
		readonly InputControlType _control;

		public DeviceBindingSource(InputControlType control)
		{
			_control = control;
		}

		public override float GetValue(InputDevice inputDevice)
		{
			return inputDevice == null ? 0.0f : inputDevice.GetControlValue(_control);
		}

		internal override float GetPreviousValue(InputDevice inputDevice)
		{
			// The current value serves as the previous one, so a device binding alone never counts
			// as just pressed or released, while InControl keeps the last frame's value.
			return GetValue(inputDevice);
		}
	}
}
