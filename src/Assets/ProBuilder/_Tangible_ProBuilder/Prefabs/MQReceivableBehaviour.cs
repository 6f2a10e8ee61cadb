/*
 * Lets the player hand the object held in the left hand to this object, which then animates it
 * into one of its placement locations. MQInReach reports reach changes to InReachDelegate. That
 * method binds the Interact input to ReceiveItem only while this object is in reach and the held
 * object is acceptable with room left. ReceiveItem picks a location, raycasts from the screen
 * centre, works out the position and rotation, and starts half-second move and rotate coroutines.
 * The fields targetObject, _parentToBe and _targetPosition carry these choices to the two methods
 * that Invoke runs when the move ends. Those methods parent the object and notify triggers,
 * observers and delegates.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using System.Collections.Generic;

[RequireComponent(typeof(MQHoverableBehaviour))]
public class MQReceivableBehaviour : MonoBehaviour
{
	public delegate void ReceivableDelegate(ReceivableEventType type, MQReceivableBehaviour behaviour);

	public GameObject[] _acceptableObjects;
	public Object[] _acceptableMonoBehaviours;

	public bool _usePlaceable = true;

	public bool _setRotation = true;
	public bool _setRotationY;
	public bool _localRotation = true;
	public bool _AddThisLocalRotation = true;
	public Vector3 _targetRotation = Vector3.zero;

	public bool _setOffset;
	public Vector3 _targetOffset = Vector3.zero;

	public GameObject _triggerObject;
	public bool _isTriggerOnPlacement;

	public bool _enableGravityOnPlacement;

	public PlacementType _placementType;

	/// <summary>
	/// Destinations for received objects; Start replaces an empty array with this object. When
	/// _acceptableObjects is used, entry i here pairs with acceptable object i.
	/// </summary>
	public GameObject[] _targetPlacementLocations;
	public bool _maintainTargetPlacementWithAcceptable;
	/// <summary>
	/// Maximum number of children per placement location; 0 means there is no limit.
	/// </summary>
	public int _objectLimit;

	public bool _canTakeObjectsBack = true;
	/// <summary>
	/// Stays -1 until IsObjectAcceptable matches an entry in _acceptableObjects, then holds that
	/// entry's index.
	/// </summary>
	private int _acceptableIndex = -1;
	private Vector3 _targetPosition;
 	
	/// <summary>
	/// Held objects whose rendered height is greater than this are rejected.
	/// </summary>
	public float _volumeHeight = 100f;

	//EVENTS
	TTEventManager<MQReceivableBehaviour> _eventManager = new TTEventManager<MQReceivableBehaviour>();

	MQInReach _inReach;
	MQHoverableBehaviour _hover;
	bool _isAlsoUsable = false;

	GameObject _parentToBe;
	GameObject targetObject;
	List<ReceivableDelegate> _delegates;

	public void addDelegate(ReceivableDelegate del)
	{
		if (_delegates == null)
		{
			_delegates = new List<ReceivableDelegate>();
		}
		_delegates.Add(del);
	}

	public void removeDelegate(ReceivableDelegate del)
	{
		_delegates.Remove(del);
	}

	/// <summary>
	/// Delegates are called in the order they were added.
	/// </summary>
	public void notifyDelegates(ReceivableEventType type)
	{
		if (_delegates != null)
		{
			foreach (ReceivableDelegate del in _delegates)
			{
				del (type, this);
			}
		}
	}

	// Use this for initialization
	protected void Start ()
	{
		// Start runs after the first OnEnable, so that first OnEnable still sees _inReach as null
		// and the reach observer gets registered here. Later OnEnable calls re-register it.
		if (_targetPlacementLocations.Length == 0)
		{
			_targetPlacementLocations = new GameObject[] { gameObject };
		}

		_hover = GetComponent <MQHoverableBehaviour> ();
		_hover.enabled = true;
		CheckForTriggerInteract();

		_inReach = MQInReach.instance;
		if (_inReach != null)
		{
			_inReach.RegisterAllObserver(InReachDelegate);
			_inReach.CheckObjectsInReach();
		}

	}

	protected void OnEnable()
	{
		CheckForTriggerInteract();

		if (_inReach != null)
		{
			_inReach.RegisterAllObserver(InReachDelegate);
			_inReach.CheckObjectsInReach();
		}
	}

	protected void OnDisable()
	{
		// Interact is only unbound once _inReach has been set, which happens in Start.
		if (_inReach != null)
		{
			_inReach.RemoveAllObserver(InReachDelegate);
			
			if (TTInputManager.instance != null)
			{
				TTInputManager.Remove("Interact", ReceiveItem);
			}
		}
	}

	public void RegisterObserver(System.Action<MQReceivableBehaviour> func)
	{
		_eventManager.RegisterObserver(this, func);
	}
	
	public void RemoveObserver(System.Action<MQReceivableBehaviour> func)
	{
		_eventManager.RemoveObserver(this, func);
	}
	
	public void RemoveAllObserver(System.Action<MQReceivableBehaviour> func)
	{
		_eventManager.RemoveAllObserver(func);
	}

	protected void InReachDelegate(InReachState state)
	{
		bool inReach = (_inReach.objectInReach == this.gameObject);
		bool recieve = CanRecieveAnObject();

		// Interact is bound only while both conditions hold; otherwise any earlier binding is
		// removed.
		if (inReach && recieve)
		{
			TTInputManager.RegisterPersistant("Interact", ReceiveItem, TTInputManager.State.Pressed);
		}
		else
		{
			TTInputManager.Remove("Interact", ReceiveItem);
		}

		// The hover prompt shows whenever an object can be received, even when out of reach. When
		// in reach, it also shows if a trigger interaction is enabled.
		_hover.hoverEnabled = (inReach && _isAlsoUsable) || recieve;
	}

	public void CheckForTriggerInteract()
	{
		MQStateTriggerInteract trigger = GetComponent <MQStateTriggerInteract> ();
		_isAlsoUsable = trigger != null && trigger.enabled;
	}

	public bool RoomForMoreObjects()
	{
		//ADD UP CHILD OBJECTS
		bool roomLeft = false;

		for (int i = 0; i < _targetPlacementLocations.Length; i++)
		{
			// Returns true as soon as one location has room. Example: with a limit of 2 and
			// locations holding 2 and 1 children, the second location gives true. With a limit of
			// 0, the first location always counts as having room.
			if (ReceivableChildCount(_targetPlacementLocations[i]) < _objectLimit || _objectLimit==0)
			{
				roomLeft = true;
				break;
			}
		}

		return roomLeft;
	}

	/// <summary>
	/// True when every acceptable object sits under this transform; an empty list gives true.
	/// </summary>
	public bool ContainsAllAcceptableObjects()
	{
		for (int i=0; i<_acceptableObjects.Count(); i++)
		{
			if (!_acceptableObjects[i].transform.IsChildOf(transform))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// The tests run in order and the first one that applies decides. A rendered height above
	/// _volumeHeight rejects. A non-empty _acceptableObjects accepts only listed objects and
	/// records the match in _acceptableIndex. Otherwise a non-empty _acceptableMonoBehaviours
	/// accepts if the object has a component whose type name equals an entry's object name.
	/// Otherwise a placeable with its own acceptable list must name this object. In every other
	/// case the object is accepted.
	/// </summary>
	private bool IsObjectAcceptable(GameObject targetObj)
	{
		//SIZE CHECK
		if (targetObj.transform.GetRenderBounds().size.y > _volumeHeight)
		{
			return false;
		}

		if (_acceptableObjects != null && _acceptableObjects.Length > 0)
		{
			for (int i = 0; i < _acceptableObjects.Length; i++)
			{
				if (_acceptableObjects[i] == targetObj)
				{
					_acceptableIndex = i;
					return true;
				}
			}

			return false;
		}

		if (_acceptableMonoBehaviours != null && _acceptableMonoBehaviours.Length>0)
		{
			for (int i=0; i<_acceptableMonoBehaviours.Length; i++)
			{
				string MonoTypeName = _acceptableMonoBehaviours[i].name;
				MonoBehaviour mono = targetObj.GetComponent(MonoTypeName) as MonoBehaviour;

				if (mono != null)
				{
					return true;
				}
			}

			return false;
		}

		//ACCEPT ALL OTHER SCENARIOS THAT DON'T HAVE TO DO WITH OBJECT ACCEPTANCE, THIS SHOULD BECOME EXTENDED
		MQPlaceableBehaviour placeable = targetObj.GetComponent<MQPlaceableBehaviour>();
		if(placeable != null && placeable._acceptableObjects != null && placeable._acceptableObjects.Length > 0)
		{
			foreach(var v in placeable._acceptableObjects)
			{
				if(v == this.gameObject)
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}

	private bool CanRecieveAnObject()
	{
		GameObject passedObject = GetFirstAcceptableObjectFromHands(true);

		if (passedObject == null)
		{
			return false;
		}

		return RoomForMoreObjects();
	}

	/// <summary>
	/// Only the contents of the left hand are examined.
	/// </summary>
	private GameObject GetFirstAcceptableObjectFromHands(bool canReceive)
	{
		GameObject go = MQPlayerHands.instance.getLeftHandContents();
		if(go && IsObjectAcceptable(go))
		{
			return go;
		}

		return null;
	}

	protected bool ReceiveItemLeft(TTInputManager.Action action)
	{
		ReceiveItem(action);

		return true;
	}

	protected bool ReceiveItemRight(TTInputManager.Action action)
	{
		ReceiveItem(action);

		return true;
	}

	/// <summary>
	/// Returns true on every path except a missing one-to-one placement location, which returns
	/// false.
	/// </summary>
	protected bool ReceiveItem(TTInputManager.Action action)
	{
		if (!CanRecieveAnObject())
		{
			notifyDelegates(ReceivableEventType.objectLimitReached);
			Debug.Log("Can no longer recieve an object");
			return true;
		}

		targetObject = GetFirstAcceptableObjectFromHands(false);

		if (!targetObject)
		{
			Debug.Log("No object to receive.");
			return true;
		}
		
		// With no recorded match, the first location with room is used. CanRecieveAnObject has
		// already passed RoomForMoreObjects using the same test, so a location is found.
		int targetIndex = _acceptableIndex;

		if (targetIndex == -1)
		{
			//NO INDEX TO MATCH, JUST FIND THE FIRST ONE
			for (int i = 0; i < _targetPlacementLocations.Length; i++)
			{
				if (ReceivableChildCount(_targetPlacementLocations[i]) < _objectLimit || _objectLimit==0)
				{
					targetIndex = i;
					break;
				}
			}
		}
		else if (targetIndex >= _targetPlacementLocations.Length || _targetPlacementLocations[targetIndex] == null)
		{
			// A recorded match needs a non-null location at the same index in
			// _targetPlacementLocations.
			Debug.LogError("A 1 to 1 match for Acceptable To Target placement was not found!");
			return false;
		}
		
		MQPickupableBehaviour pickup = targetObject.GetComponent<MQPickupableBehaviour>();
		
		if (!_canTakeObjectsBack)
		{
			pickup.PreventPickupable();
		}

		// The mask starts with every layer and clears Player, Player Reach, Invisible, UI and
		// Pickupable Camera, so the ray only hits colliders on other layers.
		LayerMask mask = new LayerMask();
		mask.value = ~(1 << LayerMask.NameToLayer("Player"));
		mask.value &= ~(1 << LayerMask.NameToLayer("Player Reach") );
		mask.value &= ~(1 << LayerMask.NameToLayer("Invisible"));
		mask.value &= ~(1 << LayerMask.NameToLayer("UI"));
		mask.value &= ~(1 << LayerMask.NameToLayer("Pickupable Camera"));
		
		// The ray starts at the centre of the main camera's view and reaches up to 1000 units.
		// With no hit nothing is moved, but reach is still rechecked afterwards.
		Ray eyeRay = Camera.main.ViewportPointToRay( new Vector3(0.5f, 0.5f, 0f) );

		RaycastHit hit;
		
		if (Physics.Raycast(eyeRay, out hit, 1000f, mask))
		{
			//MOVE THE OBJECT TO THE RECEIVABLE
			targetObject.transform.SetParent(null);

			_parentToBe = _targetPlacementLocations[targetIndex];

			switch (_placementType)
			{
			case PlacementType.FreePlacement:

				// Free placement uses the hit point. If the held object's renderer bounds do not
				// contain that point, the point is moved onto this object's collider bounds.
				_targetPosition = hit.point;

				Renderer rend = targetObject.GetComponent<Renderer>();
				if (rend)
				{
					Bounds b = rend.bounds;
					
					if (GetComponent<Collider>() != null && !b.Contains(hit.point))
					{
						_targetPosition = GetComponent<Collider>().ClosestPointOnBounds(hit.point);
					}
				}

				break;
				
			case PlacementType.PlaceOnSurface:
			
				Renderer itemRend = targetObject.GetComponent<Renderer>();
				if (itemRend)
				{
					Bounds b = itemRend.bounds;
					
					// Offsets from the location along the hit normal by the item's half-size on
					// each axis. Example: a normal of (0,1,0) and extents.y of 0.2 put the item
					// 0.2 above the location's position. Without a renderer, the previous
					// _targetPosition is kept.
					_targetPosition = new Vector3(_targetPlacementLocations[targetIndex].transform.position.x + hit.normal.x * b.extents.x,
					                              _targetPlacementLocations[targetIndex].transform.position.y + hit.normal.y * b.extents.y,
					                              _targetPlacementLocations[targetIndex].transform.position.z + hit.normal.z * b.extents.z);
				}
				
				break;
			case PlacementType.PlaceExactly:
			
				_targetPosition = _targetPlacementLocations[targetIndex].transform.position;
				// Writes the location's rotation into the _targetRotation field itself, so the
				// value stays for later receives.
				_targetRotation = _targetPlacementLocations[targetIndex].transform.rotation.eulerAngles;
			
				break;
			}
			
			// Settings are copied into locals so a placeable's overrides apply to this receive
			// only and never change the fields.
			bool setRotation = _setRotation;
			bool setRotY = _setRotationY;
			bool localRotation = _localRotation;
			Vector3 targetRotation = _targetRotation;
			
			bool setOffset = _setOffset;
			Vector3 targetOffset = _targetOffset;

			if (_AddThisLocalRotation)
			{
				// Adds this object's world rotation angles. A placeable with _setRotation replaces
				// targetRotation afterwards, which drops this addition.
				targetRotation += transform.rotation.eulerAngles;
			}
			
			if (_usePlaceable)
			{
				MQPlaceableBehaviour placeable = targetObject.GetComponent<MQPlaceableBehaviour>();
				if (placeable != null)
				{
					if (placeable._setRotation)
					{
						setRotation = placeable._setRotation;
						setRotY = placeable._setRotationY;
						localRotation = placeable._localRotation;
						targetRotation = placeable._targetRotation;
					}
					
					if (placeable._setOffset)
					{
						setOffset = placeable._setOffset;
						targetOffset = placeable._targetOffset;
					}
				}
			}
			
			// The offset is added after the position has been chosen, for every placement type.
			if (setOffset)
			{
				_targetPosition += targetOffset;
			}
			
			if (pickup != null)
			{
				pickup.hasMovementFinished = false;
			}

			float animationTime = 0.5f;

			// The Invoke delays match the 0.5 s move, so parenting and notifications happen when
			// the object arrives. Invoke finds the methods by name, so renaming them breaks this.
			StartCoroutine(TTCoroutines.MoveObject(targetObject.transform, _targetPosition, animationTime));
			Invoke("SetParentAfterPlacement", animationTime);
			Invoke("TriggerStateChangeAfterPlacement", animationTime);

			if (setRotation)
			{
				// Without _setRotationY, the object's current yaw is kept, read in local or world
				// space to match the rotation mode.
				if (!setRotY)
				{
					if (localRotation)
					{
						targetRotation.y = targetObject.transform.localRotation.eulerAngles.y;
					}
					else
					{
						targetRotation.y = targetObject.transform.rotation.eulerAngles.y;
					}
				}

				StartCoroutine(TTCoroutines.RotateObjectToTargetRotation(targetObject.transform, targetRotation, 0.5f, localRotation));
			}

			if (_isTriggerOnPlacement)
			{
				targetObject.GetComponent<Collider>().isTrigger = true;
			}

			// If there is a Rigidbody, either gravity is turned on or the body is made kinematic
			// so it stays where it was placed.
			if (targetObject.GetComponent<Rigidbody>() != null)
			{
				if (_enableGravityOnPlacement)
				{
					targetObject.GetComponent<Rigidbody>().useGravity = true;
				}
				else
				{
					targetObject.GetComponent<Rigidbody>().isKinematic = true;
				}
			}

			if (pickup != null)
			{
				pickup.PlayPlacementSound();
				pickup.activeState = PickUpState.Placed;
			}
		}
		
		//UPDATE REACH
		_inReach.CheckObjectsInReach();
		
		return true;
	}
	
	/// <summary>
	/// Parents the object to the location chosen in ReceiveItem; runs through Invoke once the move
	/// ends.
	/// </summary>
	public void SetParentAfterPlacement()
	{
		targetObject.transform.SetParent(_parentToBe.transform);
	}
	
	/// <summary>
	/// Runs once the move ends. It fires the trigger object's state change, then notifies
	/// observers, then calls delegates with receivedObject, and finally tells the pickup its
	/// movement has finished.
	/// </summary>
	public void TriggerStateChangeAfterPlacement()
	{
		if (_triggerObject)
		{
			MQStateTrigger stateTrigger = _triggerObject.GetComponent<MQStateTrigger>();
			
			if (stateTrigger)
			{
				stateTrigger.TriggerStateChange();
			}
		}

		_eventManager.NotifyObserversOfEvent(this); //EVENTS
		notifyDelegates(ReceivableEventType.receivedObject);

		MQPickupableBehaviour pickup = targetObject.GetComponent<MQPickupableBehaviour>();
		
		if (pickup != null)
		{
			pickup.MovementFinished();
		}
	}

	/// <summary>
	/// Rebuilds the array with go appended. Duplicates are not filtered, and a null array starts a
	/// new list.
	/// </summary>
	public void AddAcceptedObject(GameObject go)
	{
		List<GameObject> acceptableList;
		if (_acceptableObjects == null)
		{
			acceptableList = new List<GameObject>();
		}
		else
		{
			acceptableList = _acceptableObjects.ToList();
		}

		acceptableList.Add(go);

		_acceptableObjects = acceptableList.ToArray();
	}

	/// <summary>
	/// Child count of a location, minus one when a hover prompt clone is found under it. Example:
	/// three children including the prompt count as two.
	/// </summary>
	public int ReceivableChildCount(GameObject receivable)
	{
		var hover = receivable.transform.FindChildWithName("MQ_HoverPrompt(Clone)");
		if (hover)
		{
			return receivable.transform.childCount-1;
		}

		return receivable.transform.childCount;
	}
}
