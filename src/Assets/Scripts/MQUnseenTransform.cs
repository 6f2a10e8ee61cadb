/*
 * Applies a position, rotation and scale change only while the object is unseen. Move applies the
 * change at once when the object is inactive, outside play mode or already not visible. Otherwise
 * it stores the target, saves the current visibility state and starts PollMove. PollMove forces
 * MQStateVisibility to Invisible until it stops being visible, applies the transform, then
 * restores and waits for the saved state before marking itself Inactive.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MQStateVisibility))]
public class MQUnseenTransform : MQUnseenStateBehaviour<MQUnseenTransformState>, ISerializationCallbackReceiver
{
    private MQStateVisibility _visibilityComponent;

    private bool _pendingChanges = false;
    private Vector3 _pendingPosition = Vector3.zero;
    private Quaternion _pendingRotation = Quaternion.identity;
    private Vector3 _pendingScale = Vector3.one;
    private Coroutine _runningRoutine = null;

    private VisibilityState _restoreVisiblity;
    
    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        // The serialized value of _changesAreUnseen is always false, and OnAwake clears it again
        // at runtime.
        _changesAreUnseen = false;
    }
    
    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        
    }

    protected override void OnAwake()
    {
        _visibilityComponent = GetComponent<MQStateVisibility>();
        _changesAreUnseen = false;
    }

    private IEnumerator PollMove()
    {
        // The outer loop runs only once, because its body ends by clearing _pendingChanges.
        while (_pendingChanges)
        {
            do
            {
                // Invisible is set again before each wait, and the loop exits only once IsVisible
                // reports false.
                _visibilityComponent.activeState = VisibilityState.Invisible;
                yield return MQGameManager.MaintainCoroutines();
            }
            while (_visibilityComponent.IsVisible());

            // apply pending move
            transform.position = _pendingPosition;
            transform.rotation = _pendingRotation;
            transform.localScale = _pendingScale;
            // Pending values go back to neutral defaults once they have been applied.
            _pendingPosition = Vector3.zero;
            _pendingRotation = Quaternion.identity;
            _pendingScale = Vector3.one;

            _visibilityComponent.activeState = _restoreVisiblity;
            // The routine waits until activeState reads back the restored value before it reports
            // Inactive.
            while (_visibilityComponent.activeState != _restoreVisiblity)
            {
                yield return MQGameManager.MaintainCoroutines();
            }

            activeState = MQUnseenTransformState.Inactive;
            _pendingChanges = false;
            _runningRoutine = null;
        }

        yield break;
    }

    public void Move(Vector3 pos, Quaternion rot, Vector3 scale)
    {
        if (_runningRoutine != null)
        {
            StopCoroutine(_runningRoutine);
            _visibilityComponent.activeState = _restoreVisiblity;
        }

        // When the object is inactive, not in play mode or already unseen, the change is applied
        // immediately and no coroutine is started.
        if (!gameObject.activeInHierarchy || 
            !Application.isPlaying || 
            !_visibilityComponent.IsVisible())
        {
            transform.position = pos;
            transform.rotation = rot;
            transform.localScale = scale;
            activeState = MQUnseenTransformState.Inactive;
            _pendingChanges = false;
            _runningRoutine = null;
            return;
        }

        activeState = MQUnseenTransformState.Pending;
        _pendingChanges = true;

        _pendingPosition = pos;
        _pendingRotation = rot;
        _pendingScale = scale;

        _restoreVisiblity = _visibilityComponent.activeState;
        _runningRoutine = StartCoroutine(PollMove());
    }
}
