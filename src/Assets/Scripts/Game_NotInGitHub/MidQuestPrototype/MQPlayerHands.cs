/*
 * Manages what the player's hands hold by treating children of the hand anchor objects as their
 * contents. An object is placed by reparenting it under the left or right anchor, normal or
 * raised, and the queries read back the first child found under each hand's pair of anchors. The
 * whole hand rig is parented to the head or the body depending on _handsFollowCamera. The last
 * instance to wake becomes the static instance.
 */
using UnityEngine;

public class MQPlayerHands : MonoBehaviour
{
	private bool _handsFollowCamera = true;

	public GameObject _body;
	public GameObject _head;
	public GameObject _leftHand;
	public GameObject _rightHand;
	public GameObject _inspector;

	public GameObject _leftHandRaised;
	public GameObject _rightHandRaised;

	private static MQPlayerHands _instance;

	public static MQPlayerHands instance
	{
		get
		{
			if(_instance == null)
			{
				Debug.LogWarning("MQPlayerHands instance not found");
			}
			return _instance;
		}
	}

	private void Awake()
	{
		_instance = this;
	}

	private void Start()
	{
		// Whatever the flag held here, the second call runs with it true, so the rig always ends
		// parented to the head.
		UpdateHandPosition();

		// toggle back
		_handsFollowCamera = true;
		UpdateHandPosition();
	}

	/// <summary>
	/// Flips between head and body parenting and always reports the action as handled by returning
	/// true.
	/// </summary>
	private bool ChangeHandPosition(TTInputManager.Action action)
	{
		_handsFollowCamera = !_handsFollowCamera;
		UpdateHandPosition();
		return true;
	}

	private void UpdateHandPosition()
	{
		if (_handsFollowCamera)
		{
			transform.parent = _head.transform;
		}
		else
		{
			transform.parent = _body.transform;
		}
	}

	/// <summary>
	/// Left is tried first unless Right is preferred, then right unless Left is preferred; with
	/// Either and a full left hand the object goes right. A hand counts as full if either of its
	/// anchors has a child. Returns false, leaving obj unparented from any hand, when no allowed
	/// hand is empty.
	/// </summary>
	public bool addToHand(GameObject obj, bool overhead = false, PreferredHand preferredHand = PreferredHand.Either)
	{
		if (preferredHand != PreferredHand.Right && !getLeftHandContents())
		{
			if(overhead)
			{
				obj.transform.parent = _leftHandRaised.transform;
			}
			else
			{
				obj.transform.parent = _leftHand.transform;
			}
			return true;
		}
		if (preferredHand != PreferredHand.Left && !getRightHandContents())
		{
			if(overhead)
			{
				obj.transform.parent = _rightHandRaised.transform;
			}
			else
			{
				obj.transform.parent = _rightHand.transform;
			}
			return true;
		}
		return false;
	}

	public GameObject getLeftHandContents()
	{
		// GetComponentsInChildren includes the anchor itself, active descendants at any depth and
		// no inactive ones, so skipping the anchor yields the first held object in hierarchy
		// order, with the normal anchor searched before the raised one.
		foreach (Transform child in _leftHand.GetComponentsInChildren<Transform>())
		{
			if (child.gameObject != _leftHand)
			{
				return child.gameObject;
			}
		}
		foreach (Transform child in _leftHandRaised.GetComponentsInChildren<Transform>())
		{
			if (child.gameObject != _leftHandRaised)
			{
				return child.gameObject;
			}
		}
		return null;
	}
	
	public GameObject getRightHandContents()
	{
		foreach (Transform child in _rightHand.GetComponentsInChildren<Transform>()) {
			if (child.gameObject != _rightHand)
			{
				return child.gameObject;
			}
		}
		foreach (Transform child in _rightHandRaised.GetComponentsInChildren<Transform>()) {
			if (child.gameObject != _rightHandRaised)
			{
				return child.gameObject;
			}
		}
		return null;
	}

	public GameObject getInspectedObject()
	{
		foreach (Transform child in _inspector.GetComponentsInChildren<Transform>()) {
			if (child.gameObject != _inspector)
			{
				return child.gameObject;
			}
		}
		return null;
	}

	public GameObject getHandContents()
	{
		// Priority is left hand, then right hand, then the inspector; a found object's getter runs
		// twice.
		return (getLeftHandContents() == null ? (getRightHandContents() == null ? getInspectedObject() : getRightHandContents()) : getLeftHandContents());
	}

	public bool bothHandsContainObjects()
	{
		return (getLeftHandContents() != null && getRightHandContents() != null);
	}

	public bool bothHandsContainInspectableObjects()
	{
		// Both hands must hold something, and each held object must carry MQInspectableBehaviour.
		if(bothHandsContainObjects())
		{
			return (getLeftHandContents().GetComponent<MQInspectableBehaviour>() != null && getRightHandContents().GetComponent<MQInspectableBehaviour>() != null);
		}
		return false;
	}
}
