/*
 * Drives an object through inspecting, holding, keeping, dropping and placing, using per-state
 * enter, update and exit handlers plus input callbacks. While the object rests in Placed or
 * Dropped, the in-reach observer binds Interact when this object is in reach and a hand is free.
 * Interact moves the object into the hands' inspector with a camera zoom. A second Interact on a
 * holdable object picks it up into Held or Kept, and Cancel ends inspecting or holding through
 * DropOrPlace. DropOrPlace either returns the object to the pose recorded at inspect or pick-up
 * time, or drops it to the ground with a head bob. _movementFinished blocks further interaction
 * until the return or drop movement completes.
 */
using System.Collections;
using UnityEngine;
using InControl;

[TTStateMachineLiveEditor(false)]
[RequireComponent(typeof(MQHoverableBehaviour))]
public class MQPickupableBehaviour : TTStateMachineBehaviour<PickUpState> {

    /// <summary>
    /// Overwritten to Left in OnStart; only OnInteractLeft and OnInteractRight change it, and
    /// PickUp passes it to addToHand.
    /// </summary>
    public PreferredHand _prefHand;
    /// <summary>
    /// Falls back to this GameObject in OnStart; Inspect, InspectEnd and the collider reads act on
    /// this component's own transform instead.
    /// </summary>
    public GameObject _pickUpObject;
    public bool _useHead = false;
    public bool _setPosition = false;
    public float _pickupDuration = 0.5f;
    /// <summary>
    /// Hand-local offset added to the held target position, only when _setPosition is on.
    /// </summary>
    public Vector3 _targetPosition = Vector3.zero;
    public bool _setRotation = true;
    public Vector3 _targetRotation = Vector3.zero;
    /// <summary>
    /// Together with _returnWithinRadius, lets DropOrPlace send an object picked up from Placed
    /// back to its recorded pose instead of dropping it.
    /// </summary>
    public bool _returnOnDrop = true;
    public float _returnWithinRadius = 1f;
    /// <summary>
    /// Blocks both rotating and zooming in Inspected_Update.
    /// </summary>
    public bool _lockInspectingRotation = false;

    /// <summary>
    /// Subtracted from the head's saved local height during the drop bob; at 0 the head simply
    /// moves to its resting height.
    /// </summary>
    private float _bobDistance = 0f;
    /// <summary>
    /// Duration of the drop move and of each half of the head bob.
    /// </summary>
    private float _dropTime = 0.5f;
    private float _headLocalY = 0f;

    /// <summary>
    /// When on, Held_Update calls DropOrPlace once the head moves farther than _autoDropRadius from
    /// where it was at pick-up, and DropOrPlace then always returns the object.
    /// </summary>
    public bool _autoDrop = false;
    public float _autoDropRadius = 1f;
    /// <summary>
    /// Makes PickUp enter Kept instead of Held.
    /// </summary>
    public bool _keepObject = false;

    private FMODUnity.StudioEventEmitter _audioSource;
    /// <summary>
    /// Prevents Held_Update from starting a second catch-up move while one is running; it is
    /// cleared once the object reaches its parent.
    /// </summary>
    private bool _coroutineStarted = false;

    /// <summary>
    /// Saved on disable and restored on enable unless it is Disabled.
    /// </summary>
    private PickUpState _stateBeforeDisabled = PickUpState.Disabled;

    private bool _moving = false;
    private GameObject _player;
    private GameObject _body;
    private CharacterController _controller;
    private GameObject _leftHand;
    private GameObject _rightHand;
    private GameObject _head;
    private GameObject _leftHandRaised;
    private GameObject _rightHandRaised;
    private MQInReach _inReach;
    private MQHoverableBehaviour _hover;

    /// <summary>
    /// Layer restored by MovementFinished; it is captured only when the object is not already on
    /// the "Pickupable Camera" layer.
    /// </summary>
    private int _restoreLayer = 0;
    private Transform _originalParent;
    private Vector3 _originalPosition;
    private Vector3 _originalGlobalPosition;
    private Vector3 _originalLocalRotation;
    private Vector3 _originalGlobalRotation;
    /// <summary>
    /// Head position at pick-up, used by the auto-drop and return-radius distance checks.
    /// </summary>
    private Vector3 _playerPickUpPosition;
    private PickUpState _pickUpStateWhenPickedUp;
    private TTMoveScript _moveScript;
    private TTMouseLook _mouseLook;
    private GameObject _keptHolder;
    private Rigidbody _rigidBody;
    private MQHighLight[] _hightlights;
    /// <summary>
    /// When false, Interact cannot turn inspecting into holding, and DropOrPlace always returns the
    /// object to its recorded pose.
    /// </summary>
    public bool _isObjectHoldable = false;
    private bool _canRotate = true;
    private float _zoom = 40f;
    private float _mainCamZoom = 40f;
    /// <summary>
    /// The four _prev fields hold the pose and field-of-view values that InspectEnd and
    /// InspectToHold restore.
    /// </summary>
    private Vector3 _prevPosition;
    private Vector3 _prevRotation;
    private float _prevZoom;
    private float _prevMainCamZoom;
    private MQPlayerHands _hands;
    private bool _inReachEnabledState = false;
    private bool _disablingMouse = false;
    private bool _canZoom = false;
    private Camera _pickUpCam;
    private DepthOfFieldScatter _fieldDepth;
    public float _depth = 0.25f;
    private bool _depthofFieldEnable = false;
    /// <summary>
    /// Inspector local position captured once in OnStart and reapplied on every inspect enter and
    /// exit.
    /// </summary>
    private Vector3 _inspectPos;
    
    /// <summary>
    /// False from the start of a place or drop until MovementFinished; blocks OnInteract and
    /// InReachDelegate.
    /// </summary>
    private bool _movementFinished = true;
    /// <summary>
    /// Set only when the move into the inspector completes, so inspection input is ignored during
    /// the transition.
    /// </summary>
    private bool _isInspecting;

    public bool moving {
        get { return _moving; }
    }

    public bool hasMovementFinished {
        get { return _movementFinished; }
        set { _movementFinished = value; }
    }

    /// <summary>
    /// Resolves player, hands, head, body and holder objects through tags and scene paths, so each
    /// of them must exist when this runs. It also captures the inspector position and both camera
    /// fields of view as the values restored later.
    /// </summary>
    protected override void OnStart() {

        if( _pickUpObject == null ) {
            _pickUpObject = gameObject;
        }

        _player = GameObject.FindWithTag( "Player" );
        MQPlayerHands handsManager = GameObject.FindWithTag( "Hands" ).GetComponent<MQPlayerHands>();
        _leftHand = handsManager._leftHand;
        _rightHand = handsManager._rightHand;
        _leftHandRaised = handsManager._leftHandRaised;
        _rightHandRaised = handsManager._rightHandRaised;
        _body = GameObject.Find( "Player/Body" );
        _head = handsManager._head;
        _controller = _player.GetComponent<CharacterController>();
        _keptHolder = GameObject.Find("Player/Head/Underneath Head");

        _prefHand = PreferredHand.Left;
        _hover = _pickUpObject.GetComponent<MQHoverableBehaviour>();
        _restoreLayer = _pickUpObject.gameObject.layer;

        _inReach = MQInReach.instance;
        if( _inReach != null ) {
            // Registered here and again in OnEnabled, and removed in OnDisabled.
            _inReach.RegisterAllObserver( InReachDelegate, true );
        }

        _audioSource = GetComponent<FMODUnity.StudioEventEmitter>();


        _moveScript = _body.GetComponent<TTMoveScript>();
        _mouseLook = _head.GetComponent<TTMouseLook>();
        _rigidBody = GetComponent<Rigidbody>();
        _hightlights = GetComponentsInChildren<MQHighLight>();
        _hands = MQPlayerHands.instance;
        if( _depthofFieldEnable ) {
            _fieldDepth = Camera.main.GetComponent<DepthOfFieldScatter>();
        }
        _pickUpCam = MQPlayer.instance._pickupableCamera;
        _pickUpCam.fieldOfView = Camera.main.fieldOfView;
        _mainCamZoom = _zoom;
        _prevMainCamZoom = Camera.main.fieldOfView;
        _prevZoom = _pickUpCam.fieldOfView;
        _inspectPos = _hands._inspector.transform.localPosition;
        


        base.OnStart();
    }

    /// <summary>
    /// Disables this component, its hover and any inspectable behaviour, after clearing their
    /// disable-when-invisible flags.
    /// </summary>
    public void PreventPickupable() {
        shouldObjectDisableWhenInvisible = false;
        _hover.shouldObjectDisableWhenInvisible = false;
        var inspectable = GetComponent<MQInspectableBehaviour>();
        if( inspectable != null ) {
            inspectable.shouldObjectDisableWhenInvisible = false;
            inspectable.enabled = false;
        }
        
        this.enabled = false;
        _hover.enabled = false;
    }
    
    protected override void OnEnabled() {
        if( _inReach != null ) {
            _inReach.RegisterAllObserver( InReachDelegate, true );
        }

        // A saved Disabled state is never restored, so the state machine keeps whatever state it
        // has.
        if( _stateBeforeDisabled != PickUpState.Disabled ) {
            activeState = _stateBeforeDisabled;
        }


    }

    protected override void OnDisabled() {
        if( _inReach != null ) {
            _inReach.RemoveAllObserver( InReachDelegate );
        }
        _stateBeforeDisabled = activeState;
        // Unbinds Interact so a disabled object cannot react to a binding left from earlier.
        TTInputManager.Remove( "Interact", OnInteract );
    }

    /// <summary>
    /// Only acts while enabled, while no return or drop movement is running, and while the object
    /// rests in Dropped or Placed. It binds Interact when this object is the one in reach and can
    /// be picked up, and unbinds it otherwise.
    /// </summary>
    protected void InReachDelegate(InReachState state ) {

        if( !enabled ) {
            return;
        }

        if( !_movementFinished ) {
            return;
        }

        if( activeState != PickUpState.Dropped && activeState != PickUpState.Placed ) {
            return;
        }

        bool isObjectInReach = _inReach.objectInReach == this.gameObject;
        bool canBePickedUp = CanPickupObject();

        if( isObjectInReach && canBePickedUp ) {

            TTInputManager.RegisterPersistant( "Interact", OnInteract, TTInputManager.State.Pressed );
        }

        else {

            TTInputManager.Remove( "Interact", OnInteract );

        }

        if( _hover != null ) {
            // Hover stays on unless the object is in reach but cannot be taken; for example, with
            // both hands full, hoverEnabled becomes false.
            _hover.hoverEnabled = !isObjectInReach || canBePickedUp;
        }
    }



    protected void Placed_EnterState() {
        
    }

    protected void Dropped_EnterState() {
        // Hands the object back to physics after PickUp made it kinematic.
        if( _rigidBody ) {
            _rigidBody.isKinematic = false;
        }
    }

    protected void Kept_EnterState() {

        PlayPlacementSound();
        if (_keptHolder)
            Debug.Log("_keptHolder");
        // Parents the object under the holder beneath the head so it follows the player, then
        // slides it to the holder's position.
        _pickUpObject.transform.parent = _keptHolder.transform;
        StartCoroutine( TTCoroutines.MoveObject( _pickUpObject.transform, _keptHolder.transform.position, _pickupDuration ) );
       
    }

    /// <summary>
    /// Records the object's current transform before Inspect reparents it, so a later PickUp from
    /// this state keeps these values.
    /// </summary>
    protected void Inspected_EnterState() {
        
        var inspectable = GetComponent<MQInspectableBehaviour>();
        if( inspectable ) {
            inspectable.activeState = InspectionState.Inspecting;
        }

        PlayPlacementSound();
        if( _hightlights != null ) {
            foreach( MQHighLight hl in _hightlights ) {
                hl.enabled = false;
            }
        }

       
        _originalParent = _pickUpObject.transform.parent;
        _originalPosition = _pickUpObject.transform.localPosition;
        _originalGlobalPosition = _pickUpObject.transform.position;
        _originalLocalRotation = _pickUpObject.transform.localRotation.eulerAngles;
        _originalGlobalRotation = _pickUpObject.transform.rotation.eulerAngles;
        
        Inspect( null );

        // Cancel stays bound until Held_ExitState or DropOrPlace removes it.
        TTInputManager.Register( "Cancel", Cancel, TTInputManager.State.Pressed );

        // The prior layer is saved only when it is not already the camera layer, so a repeat entry
        // cannot overwrite the restore value with the camera layer.
        if( _pickUpObject.gameObject.layer != LayerMask.NameToLayer( "Pickupable Camera" ) ) {
            _restoreLayer = _pickUpObject.gameObject.layer;
            _pickUpObject.SetLayer( LayerMask.NameToLayer( "Pickupable Camera" ) );
        }

        // Resetting the inspector means each inspection starts from the same orientation.
        _hands._inspector.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 0.0f, 0.0f ) );


        _hands._inspector.transform.localPosition = _inspectPos;
        GetComponent<MQHoverableBehaviour>().enabled = false;

        if( _isObjectHoldable ) {
            MQInspectorTextBehaviour.FadeIn(2f);
            
        }
            
        
    }

    /// <summary>
    /// Vertical input pitches the inspector around the collider's bounds centre about the camera's
    /// right axis. Horizontal input yaws it about its own up axis. Both inputs are scaled by frame
    /// time.
    /// </summary>
    protected void Inspected_Update() {
        if( MQGameManager.instance.isGamePaused || !_isInspecting) {
            return;
        }
        Vector2 examineInput = MQGameManager.instance.controls.examineInput;
        
        if(_canRotate && !_lockInspectingRotation) {
            examineInput *= Time.deltaTime;
            Vector3 center = new Vector3( 0.0f, 0.0f, 0.0f );
            center = GetComponent<Collider>().bounds.center;

            _hands._inspector.transform.RotateAround( center, ( Camera.main ).transform.right, examineInput.y );
            _hands._inspector.transform.RotateAround( center, _hands._inspector.transform.up, -examineInput.x );
           
        }

        if(_canZoom  && !_lockInspectingRotation)
        {
            Vector3 axesDelta = InputManager.ActiveDevice.LeftStick;

            _pickUpCam.fieldOfView -= axesDelta.y;
            Camera.main.fieldOfView -= axesDelta.y;
            
            // Keeps both cameras between 10 and 50 degrees; for example, a field of view of 12
            // with stick y 3 gives 9, which is clamped to 10.
            if ( _pickUpCam.fieldOfView < 10.0f )
            {
                _pickUpCam.fieldOfView = 10.0f;
                Camera.main.fieldOfView = 10.0f;
            }
            else if( _pickUpCam.fieldOfView > 50.0f )
            {
                _pickUpCam.fieldOfView = 50.0f;
                Camera.main.fieldOfView = 50.0f;
            }
        }

    }

    protected void Inspected_ExitState() {

        var inspectable = GetComponent<MQInspectableBehaviour>();

        if( inspectable ) {
            inspectable.activeState = InspectionState.NotInspecting;
        }

        GetComponent<MQHoverableBehaviour>().enabled = true;
        _isInspecting = false;

        // Inspector pose is reset here as well so the next inspection does not inherit this
        // rotation.
        _hands._inspector.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 0.0f, 0.0f ) );
        _hands._inspector.transform.localPosition = _inspectPos;

        if( _isObjectHoldable ) {
            MQInspectorTextBehaviour.FadeOut( 0.2f );
        }
        
    }

    /// <summary>
    /// Briefly zeroes the rotation so the collider bounds line up with the object, then measures
    /// the offset from its pivot to a bounds corner. That corner is the min corner for the left
    /// hand and the max-x corner for the right. Example: pivot and centre at (0,1,0) with extents
    /// (0.1,0.2,0.1) give (0.1,0.2,0.1) for the left hand and (-0.1,0.2,0.1) for the right. Any
    /// other parent, such as the head, gets no offset.
    /// </summary>
    protected void Held_EnterState() {

        Vector3 correction = new Vector3();
        if( _setPosition ) {
            correction = _targetPosition;
        }

        Quaternion restore = transform.rotation;
        transform.rotation = new Quaternion( 0, 0, 0, 1);

        Vector3 localBottomLeft = Vector3.zero;
        Collider coll = GetComponent<Collider>();
        Bounds bounds = coll.bounds;
        

        if( _pickUpObject.transform.parent == _leftHand.transform ) {
            Vector3 center = bounds.center;
            Vector3 pos = center - bounds.extents;
            localBottomLeft = transform.position - pos;
        }

        else if( _pickUpObject.transform.parent == _rightHand.transform ) {
            Vector3 center = bounds.center;
            Vector3 pos = center - bounds.extents;
            pos.x += bounds.extents.x * 2;
           
            localBottomLeft = transform.position - pos;
        }
        

        transform.rotation = restore;

        StartCoroutine( TTCoroutines.MoveObject( _pickUpObject.transform, new Vector3(0.0f,0.0f,0.0f) + correction + localBottomLeft, _pickupDuration, true, new TTCoroutines.callbackOnCompletion( HeldMovementFinished ) ) );

        // Marks a move as running so Held_Update does not start its own catch-up move meanwhile.
        _coroutineStarted = true;

        if( _setRotation ) {
            StartCoroutine( TTCoroutines.RotateObjectToTargetRotation( _pickUpObject.transform, _targetRotation, _pickupDuration, true ) );
        }

        else {
            // Without _setRotation, the target is the Euler angles recorded from the world
            // rotation.
            StartCoroutine( TTCoroutines.RotateObjectToTargetRotation( _pickUpObject.transform, _originalGlobalRotation, _pickupDuration, true ) );
        }

        if( _hover != null ) {
            _hover.hoverEnabled = false;
        }

        // NOTE: Added a check so we don't change the layers if its already on the PickupLayer
        if( _pickUpObject.gameObject.layer != LayerMask.NameToLayer( "Pickupable Camera" ) ) {
            _restoreLayer = _pickUpObject.gameObject.layer;
            _pickUpObject.gameObject.layer = LayerMask.NameToLayer( "Pickupable Camera" );
            foreach( Transform child in _pickUpObject.transform ) {
                child.gameObject.layer = LayerMask.NameToLayer( "Pickupable Camera" );
            }
        }
        
        PlayPlacementSound();

    }

    /// <summary>
    /// Refreshes the reach state once the object has reached the hand.
    /// </summary>
    public void HeldMovementFinished() {
        _inReach.CheckObjectsInReach( true );
    }

    public void PlacedMovementFinished() {
        MovementFinished();
    }

    public void DroppedMovementFinished() {
        MovementFinished();
    }

    /// <summary>
    /// Ends a place or drop by returning control to the player, restoring the saved layer and
    /// refreshing reach, and only then clears the movement gate.
    /// </summary>
    public void MovementFinished() {

        _moveScript.enabled = true;
        _mouseLook.controlledExternally = false;

        _pickUpObject.SetLayer( _restoreLayer );

        PlayPlacementSound();

        _inReach.CheckObjectsInReach( true );
        _movementFinished = true;

        
    }

    /// <summary>
    /// Keeps the object pinned to its parent. While it is more than 0.01 away, a one-frame move
    /// starts. Once it is close, the object snaps to the parent and another move is allowed.
    /// </summary>
    protected void Held_Update() {

        
        if( !TTApproximately.Approximately( _pickUpObject.transform.position, _pickUpObject.transform.parent.position, 0.01f ) ) {

            if( !_coroutineStarted ) {
                _coroutineStarted = true;
                StartCoroutine( TTCoroutines.MoveObject( _pickUpObject.transform, _pickUpObject.transform.parent.position, Time.deltaTime ) );
            }

        }

        else {

            _pickUpObject.transform.position = _pickUpObject.transform.parent.position;
            _coroutineStarted = false;

        }

        if( _autoDrop ) {

            Vector3 dist = _head.transform.position - _playerPickUpPosition;
            // Euclidean distance of the head from its pick-up position; for example, a move of 1.2
            // with a radius of 1 triggers DropOrPlace.
            float computedDist = Mathf.Sqrt( dist.x * dist.x + dist.y * dist.y + dist.z * dist.z );
            
            if( computedDist > _autoDropRadius ) {
                DropOrPlace();
            }
        }
    }

    protected void Held_ExitState() {

        TTInputManager.Remove( "Cancel", Cancel );
        
        if( _hover != null ) {
            _hover.hoverEnabled = true;
        }
    }

    /// <summary>
    /// Requires the component to be enabled, the object to rest in Placed or Dropped, and a free
    /// hand. The Left and Right variants check only that one hand.
    /// </summary>
    protected virtual bool CanPickupObject() {
        return enabled && ( activeState == PickUpState.Placed || activeState == PickUpState.Dropped ) && GetFreeHand() != null;
    }

    protected virtual bool CanPickupObjectLeft() {
        return enabled && ( activeState == PickUpState.Placed || activeState == PickUpState.Dropped ) && GetFreeHandLeft() != null;
    }


    protected virtual bool CanPickupObjectRight() {
        return enabled && ( activeState == PickUpState.Placed || activeState == PickUpState.Dropped ) && GetFreeHandRight() != null;
    }

    /// <summary>
    /// Returns null while anything sits in the inspector. Otherwise it prefers the left hand and
    /// ignores _prefHand. A hand counts as free only when both its normal and raised slots have no
    /// children.
    /// </summary>
    protected GameObject GetFreeHand() {

        GameObject free = null;

        if( _hands._inspector.transform.childCount != 0){return null;}
        
        if( _leftHand.transform.childCount == 0 && _leftHandRaised.transform.childCount == 0 ) {
            free = _leftHand;
        }

        else if( _rightHand.transform.childCount == 0 && _rightHandRaised.transform.childCount == 0 ) {
            free = _rightHand;
        }

        return free;
    }

    protected GameObject GetFreeHandLeft() {

        GameObject free = null;

        if (_leftHand.transform.childCount == 0 && _leftHandRaised.transform.childCount == 0)
        {
            free = _leftHand;
        }
        return free;
    }


    protected GameObject GetFreeHandRight() {

        GameObject free = null;
        
        if ( _rightHand.transform.childCount == 0 && _rightHandRaised.transform.childCount == 0)
        {
            free = _rightHand;
        }

        return free;
    }
    
    /// <summary>
    /// Unbinds Interact first so one press acts only once, and re-binds only after starting an
    /// inspection. It returns true only in that case.
    /// </summary>
    protected bool OnInteract( TTInputManager.Action action ) {
       
        TTInputManager.Remove( "Interact", OnInteract );

        if( !enabled) {
            return false;
        }

        if( !_movementFinished ) {
            return false;
        }

        // if the object isHoldable and we are currently inspecting, then:
        // pick up the object
        if( _isObjectHoldable && activeState == PickUpState.Inspected ) {
            // A holdable object under inspection moves straight into the hand.
            InspectToHold();
            return false;
        }

        // if we can't pick up the object (it's not in our inreach list)
        if( !CanPickupObject() ) {
            TTInputManager.Remove( "Interact", OnInteract );
            return false;
        }

        activeState = PickUpState.Inspected;
        TTInputManager.RegisterPersistant( "Interact", OnInteract, TTInputManager.State.Pressed );
        return true;
    }

    /// <summary>
    /// Sets the preferred hand before the shared handler and returns true whatever OnInteract did.
    /// </summary>
    protected bool OnInteractLeft( TTInputManager.Action action ) {
        _prefHand = PreferredHand.Left;
        OnInteract( action );
        return true;
    }

    protected bool OnInteractRight( TTInputManager.Action action ) {
        _prefHand = PreferredHand.Right;
        OnInteract( action );
        return true;

    }

    /// <summary>
    /// Leaving inspection first restores the inspector pose and camera zoom, then the object is
    /// returned or dropped. A kept object only loses its Cancel binding and stays kept.
    /// </summary>
    public bool Cancel( TTInputManager.Action action ) {

     
        if( activeState == PickUpState.Inspected ) {
            InspectEnd();
        }

        if( activeState == PickUpState.Inspected || activeState == PickUpState.Held ) {
            DropOrPlace();
        }

        else if( activeState == PickUpState.Kept ) {
            TTInputManager.Remove("Cancel", Cancel);
        }
        return true;
    }

    /// <summary>
    /// Freezes physics while the object is carried. It records the original pose unless the object
    /// comes from Inspected, where the pose was recorded before reparenting to the inspector. The
    /// hands manager then chooses where the object goes.
    /// </summary>
    public void PickUp() {

        if( _rigidBody ) {
            _rigidBody.isKinematic = true;
        }

        if( activeState != PickUpState.Inspected ) {
            _originalParent = _pickUpObject.transform.parent;
            _originalPosition = _pickUpObject.transform.localPosition;
            _originalGlobalPosition = _pickUpObject.transform.position;
            _originalLocalRotation = _pickUpObject.transform.localRotation.eulerAngles;
            _originalGlobalRotation = _pickUpObject.transform.rotation.eulerAngles;
        }
        
        MQPlayerHands.instance.addToHand( _pickUpObject, _useHead, _prefHand );


        _playerPickUpPosition = _head.transform.position;

        // save the pickupstate somewhere else so that even if we switch to a differentPickupState
        // within the light version of the game, Cancel can still determine 
        // if the object, when dropped, should be returned to its original position

        _pickUpStateWhenPickedUp = (PickUpState)currentState;

        if( !_keepObject ) {
            currentState = PickUpState.Held;

        }

        else {
            currentState = PickUpState.Kept;
        }
        
    }

    /// <summary>
    /// Chooses between returning the object to its recorded pose (Placed) and dropping it to the
    /// ground (Dropped), and starts the matching movement.
    /// </summary>
    public void DropOrPlace() {

        TTInputManager.Remove( "Cancel", Cancel );
       
        // Return is considered when the object was picked up from Placed with _returnOnDrop on, or
        // whenever auto-drop is on or the object is not holdable.
        if(  
            (
            _returnOnDrop && ( _pickUpStateWhenPickedUp == PickUpState.Placed )
            )
            ||
            (_autoDrop || !_isObjectHoldable ) 
            )
        {
            Vector3 playerDistance = _head.transform.position - _playerPickUpPosition;
            float computedPlayerDistance = Mathf.Sqrt( playerDistance.x * playerDistance.x + playerDistance.y * playerDistance.y + playerDistance.z * playerDistance.z );

            Vector3 objectDistance = _pickUpObject.transform.position - _originalGlobalPosition;
            float computedObjectDistance = Mathf.Sqrt( objectDistance.x * objectDistance.x + objectDistance.y * objectDistance.y + objectDistance.z * objectDistance.z );

            /// -------------- HERE WE TAKE THE ANGLE OF THE ORIGINAL POSITION FROM PLAYER'S PERSPECTIVE
            Vector3 revertPositionRelativeToPlayer = _originalGlobalPosition - _head.transform.position;
            revertPositionRelativeToPlayer = _head.transform.InverseTransformDirection( revertPositionRelativeToPlayer );
            // The angle is measured in the head's local x–z plane, where 90 degrees is straight
            // ahead, so pAngle is the deviation from ahead. Example: local (0.5, 0, 0.5) gives 45,
            // which fails the 40 test; local (0, 0, 1) gives 0.
            float revertPositionAngle = Mathf.Atan2( revertPositionRelativeToPlayer.z, revertPositionRelativeToPlayer.x ) * Mathf.Rad2Deg;
            float pAngle = Mathf.Abs( 90.0f - revertPositionAngle);
            
            if( 
                computedPlayerDistance <= _returnWithinRadius || 
                computedObjectDistance <= _returnWithinRadius ||
                _autoDrop ||
                !_isObjectHoldable 
                ) {

                // A holdable object with return on is sent back only if the player or the object
                // is still within the radius and its original spot is roughly in view.
                if( _autoDrop || !_isObjectHoldable ||  pAngle < 40.0f ) {

                    activeState = PickUpState.Placed;
                    _movementFinished = false;

                    // Restores the original parent, so _originalPosition and
                    // _originalLocalRotation apply in its space again; with no parent they match
                    // world values.
                    _pickUpObject.transform.parent = _originalParent;
                    _coroutineStarted = true;
                    if( _originalParent ) {
                        StartCoroutine( TTCoroutines.MoveObject( _pickUpObject.transform, _originalPosition, 0.5f, true, new TTCoroutines.callbackOnCompletion( PlacedMovementFinished ) ) );
                        StartCoroutine( TTCoroutines.RotateObjectToTargetRotation( _pickUpObject.transform, _originalLocalRotation, 0.5f, true ) );
                    }

                    else {
                        StartCoroutine( TTCoroutines.MoveObject( _pickUpObject.transform, _originalPosition, 0.5f, false, new TTCoroutines.callbackOnCompletion( PlacedMovementFinished ) ) );
                        StartCoroutine( TTCoroutines.RotateObjectToTargetRotation( _pickUpObject.transform, _originalLocalRotation, 0.5f, true ) );
                    }
                    

                    return;

                }
            }
        }

        // Drop path: an optional placeable component supplies a rotation and an offset for the
        // landing pose.
        activeState = PickUpState.Dropped;
        _movementFinished = false;
        Vector3 placementRotation = new Vector3( 0.0f, 0.0f, 0.0f );
        Vector3 placementOffset = new Vector3( 0.0f, 0.0f, 0.0f );

        MQPlaceableBehaviour placeableBehaviour = _pickUpObject.GetComponent<MQPlaceableBehaviour>();
        if( placeableBehaviour ) {

            if( placeableBehaviour._setRotation ) {
                placementRotation = placeableBehaviour._targetRotation;
            }

            if( placeableBehaviour._setOffset ) {
                placementOffset = placeableBehaviour._targetOffset;
            }
        }

        // Rays ignore the player, reach, trigger, invisible and UI layers.
        int layerMask = ~( 1 << LayerMask.NameToLayer( "Player" ) );
        layerMask &= ~( 1 << LayerMask.NameToLayer( "Player Reach" ) );
        layerMask &= ~( 1 << LayerMask.NameToLayer( "Trigger Collider" ) );
        layerMask &= ~( 1 << LayerMask.NameToLayer( "Invisible" ) );
        layerMask &= ~( 1 << LayerMask.NameToLayer( "UI" ) );

        Vector3 origin = _pickUpObject.transform.position;
        RaycastHit groundHitObject = new RaycastHit();

        // A missed ground ray under the object is treated as infinitely far, which forces the
        // player's ground point below.
        if( !Physics.Raycast( origin, Vector3.down, out groundHitObject, 10.0f, layerMask ) ) {
            groundHitObject.distance = Mathf.Infinity;
        }

        Vector3 p_origin = _player.transform.position;
        RaycastHit groundHitPlayer = new RaycastHit();

        if( Physics.Raycast( p_origin, Vector3.down, out groundHitPlayer, 10.0f, layerMask ) ) {
        }

        RaycastHit facingHit = new RaycastHit();

        if( Physics.Raycast( _head.transform.position, _head.transform.forward, out facingHit, 100.0f, layerMask ) ) {
        }
        Vector3 targetPosition;

        // Falls back to the player's ground when the object is over 2 units above ground or
        // something is less than 0.5 in front of the head. A missed facing ray leaves its distance
        // at the default 0, which also selects the player's ground.
        if( groundHitObject.distance > 2.0f || facingHit.distance < 0.5 ) {
            targetPosition = groundHitPlayer.point;
        }

        else {
            targetPosition = groundHitObject.point;
        }

        // Head bob: detaches the head, locks control, lowers the head and pitches it to 50
        // degrees. BobUp follows after _dropTime, and BobFinished after another _dropTime.
        if( _head.transform.parent != null ) {
            _moveScript.EnablePlayerControl( false );
            _mouseLook.controlledExternally = true;

            _headLocalY = _head.transform.localPosition.y;

            _head.transform.parent = null;
            StartCoroutine( TTCoroutines.MoveObject( _head.transform, new Vector3( _controller.transform.position.x, _controller.transform.position.y + _headLocalY - _bobDistance, _controller.transform.position.z ), _dropTime ) );
            Vector3 bobDown = _head.transform.rotation.eulerAngles;
            bobDown.x = 50.0f;
            StartCoroutine( TTCoroutines.RotateObjectToTargetRotation( _head.transform, bobDown, _dropTime ) );
            Invoke( "BobUp", _dropTime );
        }

        // Keeps the object's current local yaw in the landing rotation.
        placementRotation.y = _pickUpObject.transform.localRotation.eulerAngles.y;
        
        _pickUpObject.transform.parent = null;
        StartCoroutine( TTCoroutines.MoveObject( _pickUpObject.transform, targetPosition + placementOffset, _dropTime, false, new TTCoroutines.callbackOnCompletion( DroppedMovementFinished ) ) );
        StartCoroutine( TTCoroutines.RotateObjectToTargetRotation( _pickUpObject.transform, placementRotation, _dropTime, false ) );

    }

    /// <summary>
    /// Sets the State parameter to 1 for Placed, 2 for Dropped and 0 otherwise, so it reflects the
    /// state at the moment of the call.
    /// </summary>
    public void PlayPlacementSound() {
        if( _audioSource ) {
            float state = 0.0f;

            if( activeState == PickUpState.Placed ) {
                state = 1.0f;
            }

            else if( activeState == PickUpState.Dropped ) {
                state = 2.0f;
            }
            
            _audioSource.Play();
            _audioSource.SetParameter( "State", state );
        }
    }

    protected void BobUp() {
        StartCoroutine( TTCoroutines.MoveObject( _head.transform, new Vector3( _controller.transform.position.x, _controller.transform.position.y + _headLocalY, _controller.transform.position.z ), _dropTime ) );
        Vector3 bobDown = _head.transform.rotation.eulerAngles;
        bobDown.x = 0.0f;
        StartCoroutine( TTCoroutines.RotateObjectToTargetRotation( _head.transform, bobDown, _dropTime ) );
        Invoke( "BobFinished", _dropTime );
    }

    /// <summary>
    /// Re-parents the head while keeping its world pose, then returns control.
    /// </summary>
    protected void BobFinished() {
        _head.transform.SetParent( _player.transform, true );
        _moveScript.EnablePlayerControl( true );
        _mouseLook.controlledExternally = false;
    }

    /// <summary>
    /// Freezes movement and saves the local pose relative to the current parent before moving into
    /// the inspector. The offset is measured under the target rotation so the bounds centre lands
    /// at (0,0,_depth). Example: a pivot 0.1 below the centre gives a target of (0, -0.1, 0.25).
    /// Rotation and zoom input start only after InspectTransitionFinished.
    /// </summary>
    public bool Inspect(TTInputManager.Action action) {
        _moveScript.enabled = false;
        _mouseLook.controlledExternally = true;
        MQPlayer.instance.footSteps.StopFootsteps();
        _prevPosition = transform.localPosition;
        _prevRotation = transform.localRotation.eulerAngles;

        transform.parent = _hands._inspector.transform;

        Quaternion restore = transform.rotation;
        transform.rotation = Quaternion.Euler(_targetRotation);
        
        Vector3 localBottomLeft = new Vector3(0.0f,0.0f,0.0f);
        Vector3 center = GetComponent<Collider>().bounds.center;
        localBottomLeft = transform.position - center;
        
        transform.rotation = restore;

        StartCoroutine( TTCoroutines.MoveObject( transform, new Vector3( 0.0f, 0.0f, _depth ) + localBottomLeft, 0.5f, true, new TTCoroutines.callbackOnCompletion( InspectTransitionFinished ) ) );
        if( _setRotation ) {
            StartCoroutine( TTCoroutines.RotateObjectToTargetRotation( transform, _targetRotation, 0.5f, true ) );
        }

        StartCoroutine( this.zoomCamera( 1.0f, _zoom ) );
        StartCoroutine( this.zoomMainCamera( 1.0f, _mainCamZoom ) );

        if( _depthofFieldEnable ) {
            _fieldDepth.enabled = true;
            _fieldDepth.focalTransform = transform;
        }


        return true;
    }

    /// <summary>
    /// Restores controls and zoom, then PickUp runs while the state is still Inspected, so the
    /// inspect-time originals are kept.
    /// </summary>
    public void InspectToHold() {
        _moveScript.enabled = true;
        _mouseLook.controlledExternally = false;
        StartCoroutine( this.zoomCamera( 1.0f, _prevZoom ) );
        StartCoroutine( this.zoomMainCamera( 1.0f, _prevMainCamZoom ) );
        if( _depthofFieldEnable ) {
            _fieldDepth.enabled = false;
        }

        PickUp();

    }
    
    public void InspectEnd() {

        StartCoroutine( TTCoroutines.MoveObject( transform, _prevPosition, 0.5f, true ) );
        StartCoroutine( TTCoroutines.RotateObjectToTargetRotation( transform, _prevRotation, 0.5f, true ) );
        StartCoroutine( this.zoomCamera( 1.0f, _prevZoom ) );
        StartCoroutine( this.zoomMainCamera( 1.0f, _prevMainCamZoom ) );
        if( _depthofFieldEnable ) {
            _fieldDepth.enabled = false;
        }

    }

    private void InspectTransitionFinished() {
        _isInspecting = true;
    }
    
     IEnumerator shiftFocus( float time, float target ) {

        float t = 0.0f;

        while( t < 1.0f ) {
            
            _fieldDepth.focalSize = Mathf.Lerp(_fieldDepth.focalSize, target, TTEasing.EaseInOut( t, TTEasing.Type.Quadratic ) );
            yield return MQGameManager.MaintainCoroutines();
            t += Time.deltaTime / time;
        }
        
    }

     /// <summary>
     /// Each frame lerps from the current value toward the target by an eased fraction, so the
     /// approach compounds. The loop stops once t reaches 1 without a final assignment to the
     /// target.
     /// </summary>
     IEnumerator zoomMainCamera( float time, float target ) {

        float t = 0.0f;

        while( t < 1.0f ) {
            
             Camera.main.fieldOfView = Mathf.Lerp( Camera.main.fieldOfView, target, TTEasing.EaseInOut( t, TTEasing.Type.Quadratic ) );
            yield return MQGameManager.MaintainCoroutines();
            t += Time.deltaTime / time;
        }
        
    }

      IEnumerator zoomCamera( float time, float target ) {

        float t = 0.0f;

        while( t < 1.0f ) {
            
            // Lerps from the main camera's field of view, so the pickup camera tracks the main
            // camera while both coroutines run.
            _pickUpCam.fieldOfView = Mathf.Lerp( Camera.main.fieldOfView, target, TTEasing.EaseInOut( t, TTEasing.Type.Quadratic ) );
            yield return MQGameManager.MaintainCoroutines();
            t += Time.deltaTime / time;
        }
        
    }
}
