/*
 * Lets a pocket object move into the player's hand and then return to its saved place, run as a
 * state machine over PocketObjectState. PickUp saves the object's parent, position and rotation,
 * gives the object to MQPlayerHands and enters Held. Entering Held starts a rotation and moves the
 * object to the "Pickupable Camera" layer. Held_Update pulls it toward its new parent and can drop
 * it once the head strays too far. Drop re-parents it and animates it back, with movementFinished
 * as the completion callback that restores layers. The "Torch" input toggles between the two; with
 * _automaticPhone set, zone lighting decides instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TT;

/* This script is for items that can be picked up into the players hands
 * and then dropped back down into their original place, while floating
 * around slowly a few inches below the camera.
 */

[TTStateMachineLiveEditorAttribute(false)]
public class MQPocketObject : TTStateMachineBehaviour<PocketObjectState>
{

    #region Variables
    public float _returnSpeed = 1.0f;

    public Vector3 _targetPosition = new Vector3(0, 0, 0);
    public bool _setPosition = false;

    /// <summary>
    /// Euler angles the object turns to over 0.5 s on entering Held when _setRotation is true;
    /// otherwise the global rotation saved at pickup is used.
    /// </summary>
    public Vector3 _targetRotation = new Vector3(0, 0, 0);
    public bool _setRotation = true;

    public bool _returnOnDrop = true;
    public float _returnWithinRadius = 1.0f;

    /// <summary>
    /// When set, the Torch input is ignored and OnZoneChange picks the object up or drops it based
    /// on the lights in the zone.
    /// </summary>
    public bool _automaticPhone = false;

    /// <summary>
    /// Seconds between a drop and the call to PlayPlacementSoundAfterDelay.
    /// </summary>
    private float _dropTime = 0.5f;

    /* Prevent the object from dropping
     * if the player walks around the corner.
     */
    public float _autoDropRadius = 1.0f;

    // Turn on a light if the pickup has one to turn on.
    public GameObject _light;

    /// <summary>
    /// Passed to MQPlayerHands.addToHand; PickUp overrides it with Right when _useRight is set, and
    /// OnInteractLeft and OnInteractRight set it before interacting.
    /// </summary>
    public PreferredHand _prefHand;

    // The parent object to the rest.
    public GameObject _pickUpObject;
    // Is the object going to be held with the head?
    public bool _useHead;
    // prefer right hand for pickup.
    public  bool _useRight;

    [Header("Moving and Rotating")]
    // Does the object drop on the floor?
    public bool _dropOnlyOnFloor = false;

    // Height of the camera when not moving - bobble not used because of projectiles.
    float _bobDistance;
    float _headLocalY;

    public bool _autoDrop = false;
    /// <summary>
    /// True while a MoveObject coroutine is moving the object, so Held_Update starts only one at a
    /// time; Drop sets it and movementFinished clears it.
    /// </summary>
    bool _coroutineStarted = false;

    // Is the object moving?
    bool _moving = false;
    public bool moving { get { return _moving; } }

    // FPS Controller Objects.
    GameObject _player;
    GameObject _body;
    CharacterController _controller;
    GameObject _leftHand;
    GameObject _rightHand;
    GameObject _head;

    GameObject _leftHandRaised;
    GameObject _rightHandRaised;

    // Rigidbody and Collider
    bool _gravity;
    bool _kinematic;
    bool _trigger;

    // MQHoverableBehaviour
    MQHoverableBehaviour _hover;

    // Layers
    int _restoreLayer;

    // Save Vital Information
    Transform _originalParent;

    Vector3 _originalPosition;
    Vector3 _originalGlobalPosition;
    Vector3 _originalLocalRotation;
    Vector3 _originalGlobalRotation;

    /// <summary>
    /// Head position at pickup; the auto-drop distance is measured from here.
    /// </summary>
    Vector3 _playerPickUpPosition;

     PocketObjectState _pickUpStateWhenPickedUp;

    // Player objects.
    TTMoveScript _moveScript;
    TTMouseLook _mouseLook;

    TTCoroutines.callbackOnCompletion _callback;

    /// <summary>
    /// Holds the last instance to run OnAwake; UpdateLight only reaches that one.
    /// </summary>
    static MQPocketObject _instance;
    public static MQPocketObject instance { get { return _instance; } }

    bool _insideDarkRoom = false;

    #endregion

    /// <summary>
    /// Does nothing while the current zone is Unknown; otherwise re-runs the lighting check for the
    /// static instance.
    /// </summary>
    public static void UpdateLight()
    {
        MQZoneManager.Zone currentZone = MQZoneManager.instance.currentZone;

        if(currentZone != MQZoneManager.Zone.Unknown)
        {
            _instance.OnZoneChange(currentZone);
        }
    }

    protected override void OnAwake()
    {
        _instance = this;
    }

    #region Start
    protected override void OnStart()
    {
        // Defaults to this object when none is assigned.
        if (_pickUpObject == null)
        {
            _pickUpObject = gameObject;
        }

        // Depends on an object tagged Player with MQPlayerHands in its children and on a
        // "Player/Body" object with TTMoveScript; these lookups run only once, here.
        _player = GameObject.FindWithTag("Player");

        MQPlayerHands hands = _player.GetComponentInChildren<MQPlayerHands>();
        _leftHand = hands._leftHand;
        _rightHand = hands._rightHand;
        _leftHandRaised = hands._leftHandRaised;
        _rightHandRaised = hands._rightHandRaised;

        _body = GameObject.Find("Player/Body");

        _head = hands._head;

        _controller = _player.GetComponent<CharacterController>();

        _hover = _pickUpObject.GetComponent<MQHoverableBehaviour>();

        _restoreLayer = _pickUpObject.gameObject.layer;

        _moveScript = _body.GetComponent<TTMoveScript>();
        _mouseLook = _head.GetComponent<TTMouseLook>();

        _callback += movementFinished;
        // The Torch press is routed to OnInteract for as long as the object lives.
        TTInputManager.RegisterPersistant("Torch", OnInteract, TTInputManager.State.Pressed);

        MQZoneManager.RegisterAllObserver(OnZoneChange);

        // The light starts off and is only switched on by PickUp.
        if (_light)
            _light.SetActive(false);

        base.OnStart();
    }
    #endregion

    private void OnZoneChange(MQZoneManager.Zone zone)
    {
        if (!_automaticPhone)
        {
            return;
        }

        MQZone zoneComponent = MQZoneManager.instance.GetZoneComponent(zone);
        // The first light that is active, enabled and brighter than zero counts as lit: a held
        // object is dropped and the search stops. If no light qualifies, the object is picked up
        // unless it is already held.
        foreach (Light light in zoneComponent.lights)
        {
            if (light.gameObject.activeSelf && light.enabled && light.intensity > 0f)
            {
                if (activeState == PocketObjectState.Held)
                {
                    Drop();
                }
                return;
            }
        }

        if (activeState != PocketObjectState.Held)
        {
            PickUp();
        }
    }

    #region PocketObjectState.Inactive
    protected void Inactive_ExitState()
    {


        // Same result as a Torch pickup: the object goes to a hand and its first child is shown.
        PickUp();

        _pickUpObject.transform.GetChild(0).gameObject.SetActive(true);
        
    }
    #endregion

    #region PocketObjectState.Holding
    protected void Held_EnterState()
    {

        Vector3 positionOffset = new Vector3();

        if (_setPosition)
        {
            positionOffset = _targetPosition;
        }

        Quaternion originalRotation = transform.rotation;
        transform.rotation = new Quaternion(0, 0, 0, 1);

        Renderer renderer = GetComponent<Renderer>();
        Bounds rendererBounds = renderer.bounds;
        Vector3 rendererCenter = renderer.bounds.center;

        Vector3 rendererOffset = new Vector3(0, 0, 0);

        if (_pickUpObject.transform.parent == _leftHand.transform)
        {
            Vector3 diff = rendererCenter - rendererBounds.extents;
            rendererOffset = transform.position - diff;
        }
        else if (_pickUpObject.transform.parent == _rightHand.transform)
        {
            Vector3 diff = rendererCenter - rendererBounds.extents;
            diff.x += rendererBounds.extents.x * 2;
            rendererOffset = transform.position - diff;
        }

        transform.rotation = originalRotation;

        // Either way the rotation takes 0.5 s.
        if (_setRotation)
        {
            StartCoroutine(TTCoroutines.RotateObjectToTargetRotation(_pickUpObject.transform, _targetRotation, 0.5f));
        }
        else
        {
            StartCoroutine(TTCoroutines.RotateObjectToTargetRotation(_pickUpObject.transform, _originalGlobalRotation, 0.5f));
        }

        if (_hover != null)
        {
            // Hover stays off while held and is switched back on in Held_ExitState.
            _hover.hoverEnabled = false;
        }

        // Re-read just before the switch, so movementFinished restores the layer the object had at
        // this pickup; only direct children are switched, not deeper descendants.
        _restoreLayer = _pickUpObject.gameObject.layer;
        _pickUpObject.gameObject.layer = LayerMask.NameToLayer("Pickupable Camera");

        // set children layers
        foreach (Transform child in _pickUpObject.transform)
        {
            child.gameObject.layer = LayerMask.NameToLayer("Pickupable Camera");
        }
    }
    public void movementFinished()
    {
        _coroutineStarted = false;
        _pickUpObject.gameObject.layer = _restoreLayer;

        // set children layers
        foreach (Transform child in _pickUpObject.transform)
        {
            child.gameObject.layer = _restoreLayer;
        }
    }

    protected void Held_Update()
    {
        // While the object is away from its hand parent, a single MoveObject coroutine runs over
        // Time.deltaTime. Once the object is close enough it is snapped into place and the flag
        // cleared, so a later offset can start a new move.
        if (!TTApproximately.Approximately(_pickUpObject.transform.position, _pickUpObject.transform.parent.position))
        {
            if (!_coroutineStarted)
            {
                _coroutineStarted = true;
                StartCoroutine(TTCoroutines.MoveObject(_pickUpObject.transform, _pickUpObject.transform.parent.position, Time.deltaTime));
            }
        }
        else
        {
            _pickUpObject.transform.position = _pickUpObject.transform.parent.position;
            _coroutineStarted = false;
        }

        if (_autoDrop)
        {
            // Moving 0.6 forward and 0.8 sideways gives a distance of exactly 1.0, which does not
            // exceed the default radius of 1, so the object stays held.
            Vector3 diff = _head.transform.position - _playerPickUpPosition;

            float distance = Mathf.Sqrt((diff.x * diff.x) +
                                         (diff.y * diff.y) +
                                         (diff.z * diff.z));
            if (distance > _autoDropRadius)
            {
                Drop();
                return;
            }
        }
    }


    protected void Held_ExitState()
    {
        if (_hover != null)
        {
            _hover.hoverEnabled = true;
        }
    }
    #endregion

    #region Checks
    protected virtual bool CanPickupObject()
    {
        return enabled &&
                activeState != PocketObjectState.Held &&
                GetFreeHand() != null;
    }
    protected virtual bool CanPickupObjectLeft()
    {
        return enabled &&
                activeState != PocketObjectState.Held &&
                GetFreeHandLeft() != null;
    }
    protected virtual bool CanPickupObjectRight()
    {
        return enabled &&
                activeState != PocketObjectState.Held &&
                GetFreeHandRight() != null;
    }

    // return a left or right hand that is free, Left, Right, or null.
    protected GameObject GetFreeHand()
    {
        //left hand
        GameObject free = null;
        // A hand counts as free only when both it and its raised slot have no children; the left
        // hand is tried first, and null means both are occupied.
        if (_leftHand.transform.childCount == 0 && _leftHandRaised.transform.childCount == 0)
        {
            free = _leftHand;
        }
        else
        {   //right hand
            if (_rightHand.transform.childCount == 0 && _rightHandRaised.transform.childCount == 0)
            {
                free = _rightHand;
            }
        }
        return free;
    }

    protected GameObject GetFreeHandLeft()
    {
        //left hand
        GameObject free = null;
        if (_leftHand.transform.childCount == 0 && _leftHandRaised.transform.childCount == 0)
        {
            free = _leftHand;
        }
        return free;
    }

    protected GameObject GetFreeHandRight()
    {
        //right hand
        GameObject free = null;
        if (_rightHand.transform.childCount == 0 && _rightHandRaised.transform.childCount == 0)
        {
            free = _rightHand;
        }
        return free;
    }
    #endregion

    // Torch OnInput
    protected bool OnInteract(TTInputManager.Action action)
    {
        // Every path returns true; while disabled, while Inactive, or with _automaticPhone set,
        // the press has no effect.
        if (!enabled || activeState == PocketObjectState.Inactive || _automaticPhone)
        {
            return true;
        }

        if(activeState != PocketObjectState.Held)
        {
            PickUp();
       
            // Child 0 is shown while held and hidden on a Torch drop, so the object needs at least
            // one child.
            _pickUpObject.transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            Drop();
            _pickUpObject.transform.GetChild(0).gameObject.SetActive(false);
        }

        return true;
    }

    protected bool OnInteractLeft(TTInputManager.Action action)
    {
        _prefHand = PreferredHand.Left;
        // OnInteract's result is ignored here; this method always reports true.
        OnInteract(action);
        return true;
    }

    protected bool OnInteractRight(TTInputManager.Action action)
    {
        _prefHand = PreferredHand.Right;
        OnInteract(action);
        return true;
    }

    public bool Cancel(TTInputManager.Action action)
    {
        // Only acts when the object is held.
        if (activeState == PocketObjectState.Held)
        {
            Drop();
        }
        return true;
    }

    #region Pick Up and Drop
    public void PickUp()
    {
        // Saved before the object is handed over, so Drop can put it back exactly.
        _originalParent = _pickUpObject.transform.parent;
        _originalPosition = _pickUpObject.transform.localPosition;
        _originalGlobalPosition = _pickUpObject.transform.position;
        _originalLocalRotation = _pickUpObject.transform.localRotation.eulerAngles;
        _originalGlobalRotation = _pickUpObject.transform.rotation.eulerAngles;

        if (_useRight)
        {
            _prefHand = PreferredHand.Right;
        }

        MQPlayerHands.instance.addToHand(_pickUpObject, _useHead, _prefHand);

        if (_light)
            _light.SetActive(true);

        _playerPickUpPosition = _head.transform.position;

        // Records the state the object had before it switched to Held.
        _pickUpStateWhenPickedUp = (PocketObjectState)currentState;
        currentState = PocketObjectState.Held;
    }

    public void Drop()
    {
        if (_light)
            _light.SetActive(false);

        //if the torch is in hand, 
        if (_pickUpObject.transform.parent != null)
        {
            //remove it from hand
            _pickUpObject.transform.parent = null;
        }

        //re-parent it to its original parent.
        _pickUpObject.transform.parent = _originalParent;

        // Set before the return move starts; movementFinished, given as _callback, clears it and
        // restores the saved layers.
        _coroutineStarted = true;

        // Both branches return the object to its saved local position and rotation over 0.5 s;
        // they differ only in the fourth MoveObject argument, which is true when a saved parent
        // exists.
        if (_originalParent != null)
        {
            StartCoroutine(TTCoroutines.MoveObject(_pickUpObject.transform, _originalPosition, 0.5f, true, _callback));
            StartCoroutine(TTCoroutines.RotateObjectToTargetRotation(_pickUpObject.transform, _originalLocalRotation, 0.5f));
        }
        else
        {
            StartCoroutine(TTCoroutines.MoveObject(_pickUpObject.transform, _originalPosition, 0.5f, false, _callback));
            StartCoroutine(TTCoroutines.RotateObjectToTargetRotation(_pickUpObject.transform, _originalLocalRotation, 0.5f));
        }

        // assign curren tstate
        currentState = PocketObjectState.Placed;

        // The sound hook runs _dropTime seconds later through Invoke, which finds
        // PlayPlacementSoundAfterDelay by its name string, so renaming that method breaks the
        // call.
        PlayPlacementSound();
    }
    #endregion

    #region SFX
    public void PlayPlacementSound()
    {
        Invoke("PlayPlacementSoundAfterDelay", _dropTime);
    }
    public void PlayPlacementSoundAfterDelay()
    {
    }
    #endregion
}
