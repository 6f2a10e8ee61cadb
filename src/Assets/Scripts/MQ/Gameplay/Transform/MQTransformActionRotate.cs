/*
 * Rotates a transform by a fixed angle about any chosen local axes. It eases between a closed
 * rotation captured in Start and an open rotation built from it. StartAction targets the open
 * rotation and StartReverseAction the closed one, and each resets the timer to start from the
 * current rotation. A coroutine that is already running simply picks up the new target, and
 * actionFinishedDel is invoked when the target is reached.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Rotates the transform along the specified axies.
/// </summary>
public class MQTransformActionRotate : MQTransformAction
{
    public TTEasing.Type _easingType = TTEasing.Type.Sine;
    public float _rotateDistance = 90f;
    public float _rotateDuration = 1f;

    public Transform _rotateTransform;

    //Axies
    public bool _x;
    public bool _y;
    public bool _z;

    /// <summary>
    /// Flips the sign of the angle, so 90 becomes -90.
    /// </summary>
    public bool _reverseRotation;

    public bool isRotating
    {
        get { return _coroutineIsRunning; }
    }

    /// <summary>
    /// Eased progress of the current move from 0 to 1, reset by each action; PercentageComplete
    /// returns this fraction.
    /// </summary>
    private float _time;
    /// <summary>
    /// The closed rotation from Start; both targets are derived from it, so repeated opens do not
    /// stack.
    /// </summary>
    private Quaternion _initialRotation;
    private Quaternion _targetRotation;
    private Quaternion _startingRotation;

    private bool _coroutineIsRunning;
    private bool _closing;


    private void Start()
    {
        if (_rotateTransform == null)
        {
            _rotateTransform = transform;
        }

        _initialRotation = _targetRotation = _rotateTransform.localRotation;
    }

    /// <summary>
    /// Makes the module open
    /// </summary>
    public override void StartAction()
    {
        _closing = false;
        StartAction_();
    }

    /// <summary>
    /// Makes the module close
    /// </summary>
    public override void StartReverseAction()
    {
        _closing = true;
        StartAction_();
    }

    private void StartAction_()
    {
        //Reset our target rotation
        _targetRotation = _initialRotation;

        //Easier to work with
        float dist = _rotateDistance;
        if (_reverseRotation)
        {
            dist = -dist;
        }

        //Get the euler rotation
        if (!_closing)
        {
            // Selected axes get the initial angle plus dist, and unselected axes copy the
            // transform's current angle. For example, with only _y set, an initial y of 0 and a
            // dist of 90 give a target y of 90.
            Vector3 euler = _targetRotation.eulerAngles;

            if (_x)
            {
                euler.x += dist;
            }
            else
            {
                euler.x = _rotateTransform.localRotation.eulerAngles.x;
            }

            if (_y)
            {
                euler.y += dist;
            }
            else
            {
                euler.y = _rotateTransform.localRotation.eulerAngles.y;
            }

            if (_z)
            {
                euler.z += dist;
            }
            else
            {
                euler.z = _rotateTransform.localRotation.eulerAngles.z;
            }

            _targetRotation = Quaternion.Euler(euler);
        }

        //Set our starting rotation so we can move from it next time it's important
        _time = 0;
        // Moving from the current rotation with the timer at 0 lets a reverse in mid-move turn
        // back smoothly from wherever the transform is.
        _startingRotation = _rotateTransform.localRotation;

        // The running loop reads these fields every frame, so it follows the new start and target
        // without being restarted.
        if (!_coroutineIsRunning)
        {
            StartCoroutine(rotate());
        }
    }

    public override bool ActionStopped()
    {
        return !_coroutineIsRunning;
    }

    public float PercentageComplete()
    {
        return _time;
    }

    public IEnumerator rotate()
    {
        _coroutineIsRunning = true;

        while (_coroutineIsRunning)
        {
            // Time is capped at 1; with _rotateDuration at 2, _time is 0.5 after one second.
            _time = Mathf.Min(_time + Time.deltaTime / _rotateDuration, 1);
            _rotateTransform.localRotation = Quaternion.Lerp(_startingRotation, _targetRotation, TTEasing.EaseInOut(_time, _easingType));

            yield return MQGameManager.MaintainCoroutines();

            if (TTApproximately.Approximately(_rotateTransform.localRotation, _targetRotation, 0.01f))
            {
                _rotateTransform.localRotation = _targetRotation;
                _coroutineIsRunning = false;

                if(actionFinishedDel != null)
                {
                    actionFinishedDel();
                }
            }
        }
    }
}
