// Stand-in for InControl's PlayerActionSet, PlayerAction and PlayerTwoAxisAction: named actions read from their bindings on the stand-in keyboard and mouse.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public abstract class PlayerActionSet
	{
		protected PlayerActionSet()
		{
		}

		protected PlayerAction CreatePlayerAction(string name)
		{
			// The set neither keeps the action nor checks its name, while InControl's set lists
			// its actions and throws on a repeated name.
			return new PlayerAction(name);
		}

		protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
		{
			return new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
		}
	}

	public class PlayerAction
	{
		readonly string _name;
		readonly List<BindingSource> _bindings = new List<BindingSource>();

		internal PlayerAction(string name)
		{
			_name = name;
		}

		public string Name
		{
			get { return _name; }
		}

		public void AddDefaultBinding(Key key)
		{
			// A repeated binding is added again here, while InControl's action ignores a binding
			// it already has.
			_bindings.Add(new KeyBindingSource(key));
		}

		public void AddDefaultBinding(Mouse control)
		{
			_bindings.Add(new MouseBindingSource(control));
		}

		public void AddDefaultBinding(InputControlType control)
		{
			_bindings.Add(new DeviceBindingSource(control));
		}

		public float Value
		{
			get
			{
				InputDevice device = InputManager.ActiveDevice;
				float value = 0.0f;
				for (int i = 0; i < _bindings.Count; ++i)
				{
					value = System.Math.Max(value, _bindings[i].GetValue(device));
				}
				return value;
			}
		}

		public bool IsPressed
		{
			get
			{
				InputDevice device = InputManager.ActiveDevice;
				for (int i = 0; i < _bindings.Count; ++i)
				{
					if (_bindings[i].GetState(device))
					{
						return true;
					}
				}
				return false;
			}
		}

		bool WasPressedInPreviousFrame
		{
			get
			{
				InputDevice device = InputManager.ActiveDevice;
				for (int i = 0; i < _bindings.Count; ++i)
				{
					if (_bindings[i].GetPreviousState(device))
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool WasPressed
		{
			get { return IsPressed && !WasPressedInPreviousFrame; }
		}

		public bool WasReleased
		{
			get { return !IsPressed && WasPressedInPreviousFrame; }
		}
	}

	public class PlayerTwoAxisAction
	{
		readonly PlayerAction _negativeX;
		readonly PlayerAction _positiveX;
		readonly PlayerAction _negativeY;
		readonly PlayerAction _positiveY;

		internal PlayerTwoAxisAction(PlayerAction negativeXAction, PlayerAction positiveXAction, PlayerAction negativeYAction, PlayerAction positiveYAction)
		{
			_negativeX = negativeXAction;
			_positiveX = positiveXAction;
			_negativeY = negativeYAction;
			_positiveY = positiveYAction;
		}

		internal PlayerAction negativeXAction { get { return _negativeX; } }
		internal PlayerAction positiveXAction { get { return _positiveX; } }
		internal PlayerAction negativeYAction { get { return _negativeY; } }
		internal PlayerAction positiveYAction { get { return _positiveY; } }

		public float X
		{
			get { return _positiveX.Value - _negativeX.Value; }
		}

		public float Y
		{
			get { return _positiveY.Value - _negativeY.Value; }
		}

		public Vector2 Value
		{
			get { return new Vector2(X, Y); }
		}
	}
}
