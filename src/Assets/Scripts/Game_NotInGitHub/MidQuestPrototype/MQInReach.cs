using UnityEngine;

// Finds the interactive object the player is looking at within reach: the nearest object, up the parents
// of the collider hit by a ray from the centre of the main camera, that has an enabled MQHoverableBehaviour.
// Observers are notified whenever that object changes (also from one object straight to another).
public class MQInReach : TTStateMachineBehaviour<InReachState>
{
	public float _reachDistance = 2.5f;

	private GameObject _objectInReach;
	private int _layerMask;

	private static MQInReach _instance;

	public static MQInReach instance
	{
		get
		{
			return _instance;
		}
	}

	public GameObject objectInReach
	{
		get
		{
			return _objectInReach;
		}
	}

	protected override void OnAwake()
	{
		_instance = this;

		// The layers the player's own rays ignore
		_layerMask = ~(1 << LayerMask.NameToLayer("Player"));
		_layerMask &= ~(1 << LayerMask.NameToLayer("Player Reach"));
		_layerMask &= ~(1 << LayerMask.NameToLayer("Trigger Collider"));
		_layerMask &= ~(1 << LayerMask.NameToLayer("Invisible"));
		_layerMask &= ~(1 << LayerMask.NameToLayer("UI"));
		_layerMask &= ~(1 << LayerMask.NameToLayer("Ignore Raycast"));
	}

	void All_Update()
	{
		CheckObjectsInReach();
	}

	/// <summary>
	/// Look for the object in reach now. With force, observers are notified even when nothing changed.
	/// </summary>
	public void CheckObjectsInReach(bool force = false)
	{
		GameObject found = FindObjectInReach();
		bool changed = found != _objectInReach;

		_objectInReach = found;

		InReachState newState = found != null ? InReachState.ObjectInRange : InReachState.NothingInRange;

		if (newState != activeState)
		{
			// The state change notifies the observers
			activeState = newState;
		}
		else if (changed || force)
		{
			OnStateChanged();
		}
	}

	GameObject FindObjectInReach()
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return null;
		}

		Ray ray = camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		RaycastHit hit;

		if (!Physics.Raycast(ray, out hit, _reachDistance, _layerMask))
		{
			return null;
		}

		for (Transform t = hit.collider.transform; t != null; t = t.parent)
		{
			MQHoverableBehaviour hover = t.GetComponent<MQHoverableBehaviour>();
			if (hover != null && hover.isActiveAndEnabled)
			{
				return t.gameObject;
			}
		}

		return null;
	}
}
