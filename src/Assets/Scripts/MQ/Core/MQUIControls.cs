/*
 * InControl action set for menu input. The private constructor creates confirm, cancel,
 * module-interact and four directional actions, and combines the directions into one two-axis
 * move. The static factory then adds keyboard, mouse and controller bindings and registers confirm
 * and cancel with the TT input manager. RegisterWithEventSystem hands the submit, cancel and move
 * actions to an InControl UI input module.
 */
using InControl;

public class MQUIControls : PlayerActionSet
{
	/// <summary>
	/// Other code listens for these names; for example, the headphones screen registers for
	/// "MenuAction".
	/// </summary>
	public const string Action = "MenuAction";
	public const string Cancel = "MenuCancel";
	public const string ModuleInteractAction = "ModuleInteractAction";

	PlayerAction _inputAction;
	PlayerAction _inputCancel;
	PlayerAction _inputModuleInteractAction;
	PlayerAction _inputMoveLeft;
	PlayerAction _inputMoveRight;
	PlayerAction _inputMoveUp;
	PlayerAction _inputMoveDown;
	PlayerTwoAxisAction _inputMove;

	/// <summary>
	/// The constructor is private, so instances come only from CreateAndRegisterControls, which
	/// always adds the bindings.
	/// </summary>
	MQUIControls()
	{
		_inputAction = CreatePlayerAction(Action);
		_inputCancel = CreatePlayerAction(Cancel);
		_inputModuleInteractAction = CreatePlayerAction(ModuleInteractAction);
		_inputMoveLeft = CreatePlayerAction("Menu Move Left");
		_inputMoveRight = CreatePlayerAction("Menu Move Right");
		_inputMoveUp = CreatePlayerAction("Menu Move Up");
		_inputMoveDown = CreatePlayerAction("Menu Move Down");
		// Left and down are the negative ends of the two axes, and right and up are the positive
		// ends.
		_inputMove = CreateTwoAxisPlayerAction(_inputMoveLeft, _inputMoveRight, _inputMoveDown, _inputMoveUp);
	}

	public static MQUIControls CreateAndRegisterControls()
	{
		var output = new MQUIControls();
		output.RegisterControls();
		return output;
	}

	void RegisterControls()
	{
		_inputAction.AddDefaultBinding(Key.Space);
		_inputAction.AddDefaultBinding(Key.Return);
		_inputAction.AddDefaultBinding(Mouse.LeftButton);
		_inputAction.AddDefaultBinding(InputControlType.Action1);

		_inputCancel.AddDefaultBinding(Key.Escape);
		_inputCancel.AddDefaultBinding(InputControlType.Action2);

		// Module interact shares confirm's Space, Return and Action1 bindings but leaves out the
		// mouse button.
		_inputModuleInteractAction.AddDefaultBinding(Key.Space);
		_inputModuleInteractAction.AddDefaultBinding(Key.Return);
		_inputModuleInteractAction.AddDefaultBinding(InputControlType.Action1);

		_inputMoveLeft.AddDefaultBinding(Key.LeftArrow);
		_inputMoveRight.AddDefaultBinding(Key.RightArrow);
		_inputMoveUp.AddDefaultBinding(Key.UpArrow);
		_inputMoveDown.AddDefaultBinding(Key.DownArrow);
		_inputMoveLeft.AddDefaultBinding(InputControlType.DPadLeft);
		_inputMoveRight.AddDefaultBinding(InputControlType.DPadRight);
		_inputMoveUp.AddDefaultBinding(InputControlType.DPadUp);
		_inputMoveDown.AddDefaultBinding(InputControlType.DPadDown);
		_inputMoveLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
		_inputMoveRight.AddDefaultBinding(InputControlType.LeftStickRight);
		_inputMoveUp.AddDefaultBinding(InputControlType.LeftStickUp);
		_inputMoveDown.AddDefaultBinding(InputControlType.LeftStickDown);

		// Only confirm and cancel are registered here; module interact and move are reached only
		// through RegisterWithEventSystem.
		TTInputManager.instance.AddAction(_inputAction, true);
		TTInputManager.instance.AddAction(_inputCancel, true);
	}

	public void RegisterWithEventSystem(InControlInputModule inputModule)
	{
		inputModule.SubmitAction = _inputModuleInteractAction;
		inputModule.CancelAction = _inputCancel;
		inputModule.MoveAction = _inputMove;
	}
}
