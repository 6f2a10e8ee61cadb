/*
 * Returns a pickupable object to its starting position, rotation and parent after it has been
 * dropped or launched away. The game's Loaded event captures the starting transform, the player,
 * the visibility state machine and the pickup subscription; until then Update does nothing. Each
 * frame Update decides whether the object and the player are both far enough from where they were,
 * schedules SetInvisible, then restores the object once the visibility state reads Invisible and
 * schedules SetVisible. Coming back within range before the object disappears cancels the pending
 * invisibility.
 */
using UnityEngine;

[RequireComponent(typeof(MQStateVisibility))]
public class MQResetPosition : MonoBehaviour {

    /// <summary>
    /// Defaults to 0, and any value at or below 0.001 makes the object-distance test always pass.
    /// </summary>
    private float _resetWhenObjectOutsideRadius;
    /// <summary>
    /// The player must end up more than this many units away horizontally from where they were at
    /// the last pickup or release; at or below 0.001 the test is skipped.
    /// </summary>
    private float _resetWhenPlayerOutsideRadius = 1f;
    private float _timeBeforeInvisible;
    /// <summary>
    /// Clamped to at least 0.1 seconds before use.
    /// </summary>
    private float _timeBeforeVisible;

    Vector3 _startingPosition;
    Quaternion _startingRotation;
    Transform _startingParent;

    private MQStateVisibility _stateVisibilityScript;
    private GameObject _player;
    private Vector3 _playerPosition;

    private bool _resetObjectPositionPlayer;
    private bool _resetObjectPositionObject;
    private bool _setToInvisible;
    private bool _setToVisible;
    /// <summary>
    /// Set by Launched or Dropped, cleared by Held and after a completed reset.
    /// </summary>
    private bool _placedOrDropped;

    MQPickupableBehaviour _pickupable;


	void Start()
	{
        MQGameManager.RegisterObserver(MQGameManager.Event.Loaded, GameLoaded);
    }


	// Update is called once per frame
	void Update () {

        if (!Application.isPlaying)
	    {
	        return;
	    }

        // _stateVisibilityScript is assigned only in GameLoaded, so this also waits for loading.
        if (!_stateVisibilityScript)
        {
            return;
        }

        //----------------------------------------------------
        // objects has been dropped/placed, set it to reset later on (or not)

        if (_placedOrDropped && !_setToVisible && transform.position != _startingPosition)
        {
            // check if the player is outside the radius
            if (_resetWhenPlayerOutsideRadius > 0.001f)
            {
                Vector3 displacement = _player.transform.position - _playerPosition;
                // Only the x/z distance counts, so height changes are ignored; e.g. a displacement
                // of (3, 5, 4) gives a radius of 5, above the default 1.
                float radius = Mathf.Sqrt(displacement.x*displacement.x + displacement.z*displacement.z);

                if (radius > _resetWhenPlayerOutsideRadius)
                {
                    _resetObjectPositionPlayer = true;
                }
                else
                {
                    _resetObjectPositionPlayer = false;
                }
            }
            else
            {
                _resetObjectPositionPlayer = true;
            }

            // Check if the object was moved
            if (_resetWhenObjectOutsideRadius > 0.001f)
            {
                Vector3 displacement = transform.position - _startingPosition;
                // Full 3D distance from the starting position.
                float radius = Mathf.Sqrt(displacement.x*displacement.x + displacement.y*displacement.y + displacement.z*displacement.z);

                if (radius > _resetWhenObjectOutsideRadius)
                {
                    _resetObjectPositionObject = true;
                }
                else
                {
                    _resetObjectPositionObject = false;
                }
            }
            else
            {
                _resetObjectPositionObject = true;
            }

            // !_setToInvisible stops SetInvisible from being scheduled again on every frame while
            // it waits.
            if (!_setToInvisible && _resetObjectPositionObject && _resetObjectPositionPlayer)
            {
                Debug.Log("Object has been set to become invisible");
                // Then hide object
                _setToInvisible = true;

                Invoke("SetInvisible", _timeBeforeInvisible);
            }
        }

        //----------------------------------------------------
        // object is about to become invisible

        if (_setToInvisible)
        {
            // But the player and the object both moved away
            if (!_resetObjectPositionPlayer || !_resetObjectPositionObject)
            {
                Debug.Log("Cancel invisibility");
                _setToInvisible = false;
                CancelInvoke("SetInvisible");
                return;
            }

            // Has the object become invisible?
            else if (_stateVisibilityScript.activeState == VisibilityState.Invisible)
            {
                Debug.Log("Object did become invisible");
                _placedOrDropped = false;
                _setToInvisible = false;
                _resetObjectPositionPlayer = false;
                _resetObjectPositionObject = false;

                // Set it back to it's original position and rotation
                transform.position = _startingPosition;
                transform.rotation = _startingRotation;

                // Set it back to it's original parent
                transform.SetParent(_startingParent, true);

                // Set it visible again
                if (_timeBeforeVisible < 0.1f)
                {
                    _timeBeforeVisible = 0.1f;
                }

                _setToVisible = true;

                Invoke("SetVisible", _timeBeforeVisible);
            }
        }

        //----------------------------------------------------
        // object has become visible

        if (_setToVisible)
        {
            if (_stateVisibilityScript.activeState == VisibilityState.Visible)
            {
                Debug.Log("Object did become visible");
                _setToVisible = false;
            }
        }
    }

    private void GameLoaded(MQGameManager.Event ev)
    {
        // The starting pose is whatever the object has when the Loaded event fires.
        _player = GameObject.Find("Player");

        _startingPosition = transform.position;
        _startingRotation = transform.rotation;
        _startingParent = transform.parent;

        _stateVisibilityScript = GetComponent<MQStateVisibility>();

        _pickupable = GetComponent<MQPickupableBehaviour>();

        if (_pickupable)
        {
            // Without MQPickupableBehaviour nothing ever sets _placedOrDropped, so the object is
            // never reset.
            _pickupable.RegisterAllObserver(PickupableAction, true);
        }
    }

    protected void SetInvisible()
    {
        Debug.Log("Set Invisible");
        _stateVisibilityScript.activeState = VisibilityState.Invisible;
    }

    protected void SetVisible()
    {
        Debug.Log("Set Visible");
        _stateVisibilityScript.activeState = VisibilityState.Visible;
    }

    protected void PickupableAction(PickUpState state)
    {
        // The player's position is recorded at pickup and at release, so the player-distance test
        // measures from the latest of these.
        if (state == PickUpState.Held || state == PickUpState.Launched || state == PickUpState.Dropped)
        {
            _playerPosition = _player.transform.position;
        }

        if (state == PickUpState.Held)
        {
            // An object in hand is never judged for reset.
            _placedOrDropped = false;
        }

        if (state == PickUpState.Launched || state == PickUpState.Dropped)
        {
            _placedOrDropped = true;
        }
    }
}
