/*
 * Builds the game's input action set. The constructor creates the named button actions plus
 * two-axis move and look actions. CreateAndRegisterControls then adds keyboard, mouse and gamepad
 * default bindings and hands the actions to the input and movement singletons. Look and examine
 * input both read the same look axis. Each scales it by a sensitivity pair chosen by whether
 * InputManager reports an active device.
 */
using UnityEngine;
using InControl;


/// <summary>
/// Defines named actions/buttons for the game
/// </summary>
public class MQControls : PlayerActionSet
{
    /// <summary>
    /// These names are the identifiers passed to CreatePlayerAction. Sprint and Crouch are also
    /// handed by name to the movement script.
    /// </summary>
    public const string Interact = "Interact";
    public const string Cancel = "Cancel";
    public const string Inspect = "Inspect";
    public const string Torch = "Torch";
    public const string Sprint = "Sprint";
	public const string Pause = "Pause";
    public const string DemoRestart = "DemoRestart";
	public const string Crouch = "Crouch";
    
    private PlayerAction _inputInteract;
    private PlayerAction _inputCancel;
    private PlayerAction _inputInspect;
    private PlayerAction _inputTorch;
    private PlayerAction _inputSprint;
	private PlayerAction _inputCrouch;
    private PlayerAction _inputPause;
    private PlayerAction _inputDemoRestart;
    
    private PlayerAction _inputMoveLeft;
    private PlayerAction _inputMoveRight;
    private PlayerAction _inputMoveUp;
    private PlayerAction _inputMoveDown;
    private PlayerTwoAxisAction _inputMove;

    private PlayerAction _inputLookLeft;
    private PlayerAction _inputLookRight;
    private PlayerAction _inputLookUp;
    private PlayerAction _inputLookDown;
    private PlayerTwoAxisAction _inputLook;

    /// <summary>
    /// Per-axis multipliers for mouse and for gamepad. Both pairs start at 120 and are multiplied
    /// into the raw axis value.
    /// </summary>
    private Vector2 _lookSensitivity = new Vector2(120.0F, 120.0F);
    private Vector2 _lookSensitivityController = new Vector2(120.0F, 120.0F);

    private Vector2 _examineSensitivity = new Vector2(120.0F, 120.0F);
    private Vector2 _examineSensitivityController = new Vector2(120.0F, 120.0F);

    /// <summary>
    /// Private, so outside code has to go through CreateAndRegisterControls, which also adds the
    /// bindings.
    /// </summary>
    private MQControls()
    {
        _inputInteract = CreatePlayerAction(Interact);
        _inputCancel  = CreatePlayerAction(Cancel);
        _inputInspect = CreatePlayerAction(Inspect);
        _inputTorch = CreatePlayerAction(Torch);
        _inputSprint = CreatePlayerAction(Sprint);
        _inputCrouch = CreatePlayerAction(Crouch);
        _inputPause = CreatePlayerAction(Pause);
        _inputDemoRestart = CreatePlayerAction(DemoRestart);

        // Move and look directions use literal names, so no public name constant refers to them.
        _inputMoveLeft = CreatePlayerAction("Move Left");
        _inputMoveRight = CreatePlayerAction("Move Right");
        _inputMoveUp = CreatePlayerAction("Move Up");
        _inputMoveDown = CreatePlayerAction("Move Down");
        // Arguments run negative X, positive X, negative Y, positive Y, which is why Down is
        // passed before Up.
        _inputMove = CreateTwoAxisPlayerAction(_inputMoveLeft, _inputMoveRight, _inputMoveDown, _inputMoveUp);

        _inputLookLeft = CreatePlayerAction("Look Left");
        _inputLookRight = CreatePlayerAction("Look Right");
        _inputLookUp = CreatePlayerAction("Look Up");
        _inputLookDown = CreatePlayerAction("Look Down");
        _inputLook = CreateTwoAxisPlayerAction(_inputLookLeft, _inputLookRight, _inputLookDown, _inputLookUp);
    }

    /// <summary>
    /// Look input is the look axis times the active look sensitivity
    /// </summary>
    public Vector2 lookInput
    {
        get
        {
            // Example: with a gamepad active and controller sensitivity at (120, 120), an axis
            // value of (0.5, -0.25) yields (60, -30).
            Vector2 look = _inputLook.Value;
            Vector2 sensitivity = activeLookSensitivity;
            look.x *= sensitivity.x;
            look.y *= sensitivity.y;

            return look;
        }
    }

    /// <summary>
    /// Look input with no scaling by active look sensitivity
    /// </summary>
    public Vector2 lookInputRaw
    {
        get
        {
            return _inputLook.Value;
        }
    }

    /// <summary>
    /// Reads the same look axis as lookInput. Look and examine therefore share bindings and differ
    /// only in the sensitivity pair applied.
    /// </summary>
    public Vector2 examineInput
    {
        get
        {
            Vector2 look = _inputLook.Value;
            Vector2 sensitivity = activeExamineSensitivity;
            look.x *= sensitivity.x;
            look.y *= sensitivity.y;

            return look;
        }
    }

    /// <summary>
    /// Look sensitivity for KB/M
    /// </summary>
    public Vector2 lookSensitivity
    {
        get
        {
            return _lookSensitivity;
        }

        set
        {
            _lookSensitivity = value;
        }
    }

    /// <summary>
    /// Look sensitivity for gamepad (controller)
    /// </summary>
    public Vector2 lookSensitivityController
    {
        get
        {
            return _lookSensitivityController;
        }

        set
        {
            _lookSensitivityController = value;
        }
    }

    public Vector2 activeLookSensitivity
    {
        get
        {
            // InputDevice.Null means no gamepad is active, so the keyboard and mouse pair applies.
            // Any other device selects the controller pair.
            return InputManager.ActiveDevice != InputDevice.Null ? _lookSensitivityController : _lookSensitivity;
        }
    }

    /// <summary>
    /// Examine sensitivity for KB/M
    /// </summary>
    public Vector2 examineSensitivity
    {
        get
        {
            return _examineSensitivity;
        }

        set
        {
            _examineSensitivity = value;
        }
    }

    /// <summary>
    /// Examine sensitivity for gamepad (controller)
    /// </summary>
    public Vector2 examineSensitivityController
    {
        get
        {
            return _examineSensitivityController;
        }

        set
        {
            _examineSensitivityController = value;
        }
    }

    public Vector2 activeExamineSensitivity
    {
        get
        {
            // Uses the same device test as activeLookSensitivity, applied to the examine pair.
            return InputManager.ActiveDevice != InputDevice.Null ? _examineSensitivityController : _examineSensitivity;
        }
    }
    
    
    /// <summary>
    /// Returns true if last used input comes from the keyboard
    /// </summary>
    public static bool InputIsKeyboard()
    {
        // Uses the same test as the active sensitivity properties, so it is true exactly when the
        // keyboard and mouse pairs are in use.
        return InputManager.ActiveDevice == InputDevice.Null;
    }

    /// <summary>
    /// Creates the PlayerActionSet and registers its bindings
    /// </summary>
    public static MQControls CreateAndRegisterControls()
    {
        // Bindings are added after construction because the actions they attach to are created in
        // the constructor.
        MQControls controls = new MQControls();
        
        controls.RegisterControls();
        return controls;
    }

    /// <summary>
    /// Registers the controls to their corresponding input sources/buttons
    /// </summary>
    private void RegisterControls()
    {
        // An action fires from any of its bindings, so Space, left click and Action1 all trigger
        // Interact.
        _inputInteract.AddDefaultBinding(Key.Space);
        _inputInteract.AddDefaultBinding(Mouse.LeftButton);
        _inputInteract.AddDefaultBinding(InputControlType.Action1);
        
        // Cancel has no keyboard key, only right mouse and Action2.
        _inputCancel.AddDefaultBinding(Mouse.RightButton);
        _inputCancel.AddDefaultBinding(InputControlType.Action2);

        _inputInspect.AddDefaultBinding(Key.I);
        _inputInspect.AddDefaultBinding(InputControlType.Action3);

        _inputTorch.AddDefaultBinding(Key.F);
        _inputTorch.AddDefaultBinding(Mouse.MiddleButton);
        _inputTorch.AddDefaultBinding(InputControlType.Action4);

        _inputSprint.AddDefaultBinding(Key.LeftShift);
        _inputSprint.AddDefaultBinding(InputControlType.LeftTrigger);
                
        _inputCrouch.AddDefaultBinding(Key.C);
        _inputCrouch.AddDefaultBinding(InputControlType.RightTrigger);
		
        // Pause is bound to every menu-style gamepad control so that it responds on controller
        // layouts that name that button differently.
        _inputPause.AddDefaultBinding(Key.Escape);
        _inputPause.AddDefaultBinding(InputControlType.Back);
        _inputPause.AddDefaultBinding(InputControlType.Start);
        _inputPause.AddDefaultBinding(InputControlType.Select);
        _inputPause.AddDefaultBinding(InputControlType.System);
        _inputPause.AddDefaultBinding(InputControlType.Options);
        _inputPause.AddDefaultBinding(InputControlType.Pause);
        _inputPause.AddDefaultBinding(InputControlType.Menu);

        // DemoRestart has only a keyboard binding, so gamepads cannot trigger it.
        _inputDemoRestart.AddDefaultBinding(Key.F5);
        

        // Each move direction gets WASD, the arrow keys and the left stick, all combined into
        // _inputMove.
        _inputMoveLeft.AddDefaultBinding(Key.A);
        _inputMoveRight.AddDefaultBinding(Key.D);
        _inputMoveUp.AddDefaultBinding(Key.W);
        _inputMoveDown.AddDefaultBinding(Key.S);

        _inputMoveLeft.AddDefaultBinding(Key.LeftArrow);
        _inputMoveRight.AddDefaultBinding(Key.RightArrow);
        _inputMoveUp.AddDefaultBinding(Key.UpArrow);
        _inputMoveDown.AddDefaultBinding(Key.DownArrow);
        
        _inputMoveLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
        _inputMoveRight.AddDefaultBinding(InputControlType.LeftStickRight);
        _inputMoveUp.AddDefaultBinding(InputControlType.LeftStickUp);
        _inputMoveDown.AddDefaultBinding(InputControlType.LeftStickDown);

        // Mouse movement is bound in both signs on each axis, so mouse delta and the right stick
        // feed the same look value.
        _inputLookLeft.AddDefaultBinding(Mouse.NegativeX);
        _inputLookRight.AddDefaultBinding(Mouse.PositiveX);
        _inputLookUp.AddDefaultBinding(Mouse.PositiveY);
        _inputLookDown.AddDefaultBinding(Mouse.NegativeY);

        _inputLookLeft.AddDefaultBinding(InputControlType.RightStickLeft);
        _inputLookRight.AddDefaultBinding(InputControlType.RightStickRight);
        _inputLookUp.AddDefaultBinding(InputControlType.RightStickUp);
        _inputLookDown.AddDefaultBinding(InputControlType.RightStickDown);


        //Register Actions so input notifications can be set
        TTInputManager.instance.AddAction(_inputInteract, true);
        // Only the eight button actions go to TTInputManager. The move and look directions are not
        // added here.
        TTInputManager.instance.AddAction(_inputCancel, true);
        TTInputManager.instance.AddAction(_inputInspect, true);
        TTInputManager.instance.AddAction(_inputTorch, true);
        TTInputManager.instance.AddAction(_inputSprint, true);
        TTInputManager.instance.AddAction(_inputCrouch, true);
        TTInputManager.instance.AddAction(_inputPause, true);
        TTInputManager.instance.AddAction(_inputDemoRestart, true);

        // The movement script receives the move axis itself but the sprint and crouch actions only
        // by name. Those names must match the strings given to CreatePlayerAction.
        TTMoveScript.instance.inputAction = _inputMove;
        TTMoveScript.instance.sprintAction = MQControls.Sprint;
        TTMoveScript.instance.crouchAction = MQControls.Crouch;
    }
}
