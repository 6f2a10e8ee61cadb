// Stand-in for InControl's InputControlType enum (gamepad controls for DeviceBindingSource); only the controls the game binds.
namespace InControl
{
	public enum InputControlType
	{
		LeftStickUp,
		LeftStickDown,
		LeftStickLeft,
		LeftStickRight,
		RightStickUp,
		RightStickDown,
		RightStickLeft,
		RightStickRight,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,
		LeftTrigger,
		RightTrigger,
		Action1,
		Action2,
		Action3,
		Action4,
		Back,
		Start,
		Select,
		System,
		Options,
		Pause,
		Menu
	}
}
