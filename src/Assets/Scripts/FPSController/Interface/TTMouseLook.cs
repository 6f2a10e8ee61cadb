using UnityEngine;

// On the player's Head: turns the head with the look input, yaw and clamped pitch
// (TTMoveScript turns the Body to the head's yaw, so the player walks where they look),
// and locks or releases the cursor.
public class TTMouseLook : MonoBehaviour
{
	private static TTMouseLook _instance;

	public bool _IFIEnabled = true;

	public float _minimumPitch = -80.0f;
	public float _maximumPitch = 80.0f;

	private bool _controlledExternally = false;
	private bool _lockEnabled = true;

	public static TTMouseLook instance
	{
		get { return _instance; }
	}

	// Set while something else moves the head (pickups, poses, the game manager)
	public bool controlledExternally
	{
		get { return _controlledExternally; }
		set { _controlledExternally = value; }
	}

	// Whether the cursor may be locked (not while a menu is shown)
	public bool lockEnabled
	{
		get { return _lockEnabled; }
		set { _lockEnabled = value; }
	}

	void Awake()
	{
		_instance = this;
	}

	void Update()
	{
		if (!_IFIEnabled || _controlledExternally)
		{
			return;
		}

		MQGameManager gameManager = MQGameManager.instance;
		if (gameManager == null || gameManager.controls == null)
		{
			return;
		}

		Vector2 look = gameManager.controls.lookInput * Time.deltaTime;

		// Read the head's angles each frame, others (the game manager, poses) may have set them
		Vector3 angles = transform.localEulerAngles;
		float pitch = angles.x > 180.0f ? angles.x - 360.0f : angles.x;

		pitch = Mathf.Clamp(pitch - look.y, _minimumPitch, _maximumPitch);

		transform.localEulerAngles = new Vector3(pitch, angles.y + look.x, 0.0f);
	}

	public void UpdateScreenLock(bool locked)
	{
		if (locked && _lockEnabled)
		{
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}
		else
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
	}
}
