using UnityEngine;

public class MQPlayer : MonoBehaviour
{
	[Header("Interactions")]
	public Camera _pickupableCamera;

	public Material _hoverMaterial;
	public GameObject _hoverPromptPrefab;

	public bool _enableReticule = true;
	public bool _expandingReticule = true;
	public bool _enableHoverMaterial = true;
	public bool _enableHoverPrompt = true;

	[Header("Bookmark Camera")]
	public GameObject _bookmarkCameraPrefab;

	private GameObject _mobilePhone;

	private GameObject _head;

	// Behaviours
	private MQPlayerCanSee _canSee;
	private TTMoveScript _moveScript;
	private TTMouseLook _mouseLook;
	private MQFootsteps _footsteps;

	// Members
	private static MQPlayer _instance;

	/// <summary>
	///	Phone object on the player.
	/// </summary>
	/// <value>The mobile phone.</value>
	public GameObject mobilePhone
	{
		get
		{
			return _mobilePhone;
		}
	}

	public GameObject head
	{
		get
		{
			return _head;
		}
	}

	public MQPlayerCanSee canSee
	{
		get
		{
			return _canSee;
		}
	}

	public TTMoveScript moveScript
	{
		get
		{
			return _moveScript;
		}
	}

	public TTMouseLook mouseLook
	{
		get
		{
			return _mouseLook;
		}
	}

	public MQFootsteps footSteps
	{
		get
		{
			return _footsteps;
		}
	}

	/// <summary>
	/// Return MQPlayer instance.
	/// </summary>
	/// <returns>The instance.</returns>
	public static MQPlayer instance
	{
		get
		{
			// Null until an MQPlayer has run Awake.
			return _instance;
		}
	}
	
	void Awake()
	{
		// The last MQPlayer to wake becomes the instance.
		_instance = this;
		_canSee = GetComponent<MQPlayerCanSee>();
		// Found by child name, so renaming "Smart_Phone" or "Head" in the hierarchy breaks these
		// lookups.
		_mobilePhone = gameObject.FindChildWithName("Smart_Phone");
		_moveScript = GetComponentInChildren<TTMoveScript>();
		_mouseLook = GetComponentInChildren<TTMouseLook>();
		_head = gameObject.FindChildWithName("Head");
		_footsteps = GetComponentInChildren<MQFootsteps>();
	}

	/// <summary>
	/// Lock player and camera movement.
	/// </summary>
	/// <param name="locked">If true, lock movement.</param>
	public void LockPlayer(bool locked) 
	{
		_moveScript.enabled = !locked;
		_mouseLook.enabled = !locked;

		// Footsteps are stopped both when locking and when unlocking.
		_footsteps.StopFootsteps();
	}

	/// <summary>
	/// Enable or disable player control and the reticule.
	/// </summary>
	/// <param name="enabled">If true, enable control.</param>
	public void EnablePlayerControl(bool enabled) {
		_moveScript.EnablePlayerControl(enabled);
		// The reticule shows only when control is enabled and _enableReticule is set.
		_mouseLook._IFIEnabled = enabled && _enableReticule;
	}
}
