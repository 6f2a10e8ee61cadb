/*
 * State machine base that can hold back state changes while its object is visible to the main
 * camera. ShouldChangeToState records every requested state as pending and refuses the change
 * while unseen changes are on, both globally and for this object, and the object is judged in
 * view. OnFixedUpdateFirst applies the pending state on the first fixed step in which the object
 * is out of view. Visibility is tested in this order: overlap with the player's collider, a
 * frustum test, then line casts from the camera to the bounds' centre and corners. During the
 * casts the object is moved to a raycast layer so they can hit it. The result is cached behind a
 * dirty flag.
 */
using UnityEngine;
using System.Collections.Generic;




// This class is not usable with State with ambigus id
// e.g. the MQButtonStateless
public abstract class MQUnseenStateBehaviour<T> : TTStateMachineBehaviour<T> {

    /// <summary>
    /// Turns the deferral off for every instance at once.
    /// </summary>
    public static bool sUnseenEnabled = true;

    /// <summary>
    /// UpdateVisibleBounds forces this to Collider whenever _overrideBoundsCollider is set, and
    /// turns Collider back into DefaultBounds when it is not.
    /// </summary>
    public MQUnseenVisibilityMode _visibleMode = MQUnseenVisibilityMode.DefaultBounds;

    [MQSBTrackable(true)]
    public bool _changesAreUnseen;

    public Collider _overrideBoundsCollider;

    public bool _printDebugOutput;

    /// <summary>
    /// The last requested state, which may not have been applied yet.
    /// </summary>
    public T pendingState { get { return _pendingState; } }

    private T _pendingState;

    // cached data
    private bool _isInCameraView;
    /// <summary>
    /// Set on every fixed step and by ForceUpdateUnseenBounds; the costly check reruns only on the
    /// first query after that.
    /// </summary>
    private bool _isInCameraViewDirty;

    public Bounds worldBounds { get { return _worldBounds; } }
    private Bounds _worldBounds;

    protected Camera _camera;
    private LayerMask _raycastMask;
    private Collider _playerCollider;

    /// <summary>
    /// Bounds centre at index 0, with the corners from GetCorners after it, refreshed by
    /// UpdateVisibleBounds.
    /// </summary>
    private Vector3[] _raycastPoints = new Vector3[9];

    public bool IsObjectInCameraView()
    {
        if (_isInCameraViewDirty)
        {
            _isInCameraViewDirty = false;

            _isInCameraView = CheckIfObjectInCameraView();
        }
        return _isInCameraView;
    }

    public void ForceUpdateUnseenBounds()
    {
        UpdateVisibleBounds();
        _isInCameraViewDirty = true;
    }

    protected sealed override void OnStartFirst()
    {
        // Starting the pending state equal to the active state means the fixed-step check sees
        // nothing to apply.
        _pendingState = activeState;

        UpdateVisibleBounds();

        _raycastMask = new LayerMask();
        _raycastMask.value = 1 << LayerMask.NameToLayer("House Structure");
        // & 0x1F maps a missing layer (-1) to 31, which is also what C# does to the unmasked shift
        // count above.
        _raycastMask.value |= 1 << (LayerMask.NameToLayer("Doors") & 0x1F);
        _raycastMask.value |= 1 << (LayerMask.NameToLayer("Default") & 0x1F);
        // This layer must be in the mask because CheckIfObjectInCameraView moves the object onto
        // it for the casts.
        _raycastMask.value |= 1 << (LayerMask.NameToLayer("Unseen Raycast") & 0x1F);

        _camera = Camera.main;
        Collider collider = GetComponent<Collider>();
        // Only logs; the behaviour keeps running.
        if (collider == null && _changesAreUnseen && _overrideBoundsCollider == null)
        {
            Debug.LogError("No Collider found on Game Object \"" + gameObject.name + "\"! " + "MQUnseenStateBehavour( " + GetType().ToString() + " )" 
                + " won't work correctly without it.");
        }

        _playerCollider = MQPlayer.instance.GetComponent<Collider>();
    }

    protected sealed override void OnFixedUpdateFirst()
    {
        // Our camera is moving
        // So any geometric calculations already done are no-longer valid
        _isInCameraViewDirty = true;

        // Do nothing if we are moving to our current state.
        // Also if we're not in view of the camera
        // (IsObjectInCameraView() caches so it won't always do the iming-consermig raycast)
        if (currentState != null && !EqualityComparer<T>.Default.Equals(_pendingState, (T)currentState) && !IsObjectInCameraView())
        {
            currentState = _pendingState;
        }
    }

    private void UpdateVisibleBounds()
    {
        if (_overrideBoundsCollider != null )
        {
            // Override collider bounds take priority over render bounds.
            _worldBounds = _overrideBoundsCollider.bounds;
            _visibleMode = MQUnseenVisibilityMode.Collider;
        }
        else {
            if (_visibleMode == MQUnseenVisibilityMode.Collider )
            {
                _visibleMode = MQUnseenVisibilityMode.DefaultBounds;
            }

            _worldBounds = new Bounds();
            switch (_visibleMode )
            {
                case MQUnseenVisibilityMode.ThisAndAllChildBounds:
                    _worldBounds = gameObject.transform.GetRenderBoundsAndChildren();
                    break;

                case MQUnseenVisibilityMode.DefaultBounds:
                default:
                    _worldBounds = gameObject.transform.GetRenderBounds();
                    break;
            }
        }

        // Points are rebuilt each time, so the casts follow the object as it moves.
        _raycastPoints[0] = _worldBounds.center;

        Vector3[] corners = _worldBounds.GetCorners();
        for (int i =0; i<corners.Length; ++i )
        {
            _raycastPoints[i+1] = corners[i];
        }
    }

    private bool CheckIfObjectInCameraView()
    {
        // An inactive object counts as unseen, so pending changes apply on the next fixed step.
        if (!gameObject.activeSelf )
        {
            return false;
        }

        UpdateVisibleBounds();
        
        // If the player stands inside the bounds, the object counts as seen without any raycasts.
        if(_worldBounds.Intersects(_playerCollider.bounds)) {
            if ( _printDebugOutput ) {
                Debug.Log("Player is inside " + gameObject.name + " bounds. Counting object as on-screen.");
            }
            return true;
        }

        // if it's not in the frustrum, return false.
        Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(_camera);
        bool didIntersect = GeometryUtility.TestPlanesAABB(frustumPlanes, _worldBounds);

        if (!didIntersect)
        {
            if (_printDebugOutput)
            {
                Debug.Log("UnseenState object (" + gameObject.name + ") Not visible in Frustrum.");
            }
            return false;
        }

        // Temporarily change layer, in case the object has same layer as our raycast mask.
        var selfRaycastHitLayer = gameObject.layer;
        var overrideBoundsLayer = _overrideBoundsCollider != null ? _overrideBoundsCollider.gameObject.layer : -1;
        var unseenLayer = LayerMask.NameToLayer("Unseen Raycast");
        bool includeChildren = _visibleMode == MQUnseenVisibilityMode.ThisAndAllChildBounds;

        // In ThisAndAllChildBounds mode the children move too, so hits on them can count. The
        // original layers are restored after the loop, and there is no return in between.
        gameObject.SetLayer(unseenLayer, includeChildren);

        if( _overrideBoundsCollider != null && _overrideBoundsCollider.gameObject != gameObject)
        {
            _overrideBoundsCollider.gameObject.SetLayer(unseenLayer);
        }

        // We emit raycasts from the camera to various parts of our visible area.
        // If a ray hits our collider first, we return true.
        // If no ray reaches our collider, we return false.
        RaycastHit hit = new RaycastHit();
        Vector3 cameraPosition = _camera.transform.position;
        var didHitSelf = false;
        foreach (Vector3 p in _raycastPoints)
        {
            // Linecast reports the first collider along the segment, so a hit on anything else
            // means that point is occluded. One unoccluded point is enough to count as visible.
            if (Physics.Linecast(cameraPosition, p, out hit, _raycastMask))
            {
                if (_overrideBoundsCollider != null)
                {
                    if (hit.collider == _overrideBoundsCollider)
                    {
                        didHitSelf = true;
                        break;
                    }
                }
                else
                {
                    if (hit.transform == transform)
                    {
                        didHitSelf = true;
                        break;
                    }

                    if ( _visibleMode == MQUnseenVisibilityMode.ThisAndAllChildBounds && hit.transform.IsChildOf(transform))
                    {
                        didHitSelf = true;
                        break;
                    }
                }
            }
        }

        gameObject.SetLayer(selfRaycastHitLayer, includeChildren);
        if (overrideBoundsLayer > -1 && _overrideBoundsCollider != null)
        {
            _overrideBoundsCollider.gameObject.SetLayer(overrideBoundsLayer);
        }

        if (_printDebugOutput)
        {
            if (didHitSelf)
            {
                Debug.Log("UnseenState object (" + gameObject.name + ") Raycast hit this object: " + didHitSelf);
            }
            else {
                // hit holds the last cast's result; if that cast hit nothing, its transform is
                // null.
                var hitObjectName = hit.transform != null ? hit.transform.name : "{UnknownObject}";
                Debug.Log("UnseenState object (" + gameObject.name + ") Raycast occluded by another object: " + hitObjectName);
            }
        }

        return didHitSelf;
    }

    protected override bool ShouldChangeToState(object newState)
    {
        // Every request becomes pending, even one passed straight to the base class, so
        // pendingState always holds the most recent request.
        _pendingState = (T)newState;

        ForceUpdateUnseenBounds();

        // We should send transition on to component if we should
        // apply unseen logic to state changes.
        // and it is configured to do so.
        if ( Application.isPlaying && sUnseenEnabled && _changesAreUnseen && IsObjectInCameraView())
        {
            return false;
        }

        return base.ShouldChangeToState(newState);
    }
}
