/*
 * Slides a transform along one local axis between its starting coordinate, captured once in Start,
 * and that coordinate plus pullDistance. StartAction pulls out; StartReverseAction pushes back
 * only when pushableAfterPull is set. Either one restarts the pull coroutine from wherever the
 * transform currently is. With autoPushBack, a finished pull starts a single return run to the
 * start.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Animates the transform to be pulled given an axis direction.
/// </summary>
public class MQTransformActionPull : MQTransformAction
{
    public enum PullAxis
    {
        X,
        Y,
        Z,
    }

    public TTEasing.Type _easingType = TTEasing.Type.Sine;
    public float _pullDuration = 1f;
    public PullAxis _axis = PullAxis.Z;

    public Transform pullTransform;
    public float pullDistance = 1f;

    public bool autoPushBack;
    public bool pushableAfterPull = true;

    private bool open;
    private bool coroutineIsRunning;
    /// <summary>
    /// Both targets are measured from this coordinate, so repeated actions do not add up. For
    /// example, a start z of 2 and a pullDistance of 1.5 give an open target of 3.5 and a closed
    /// target of 2.
    /// </summary>
    private float localAxis;
    private float targetDistance;
	
    void Start()
    {
        if(pullTransform == null)
        {
            pullTransform = transform;
        }

        switch(_axis)
        {
            case PullAxis.X:
                localAxis = pullTransform.localPosition.x;
                break;
            case PullAxis.Y:
                localAxis = pullTransform.localPosition.y;
                break;
            case PullAxis.Z:
                localAxis = pullTransform.localPosition.z;
                break;
            default:
                break;
        }
    }

    public override void StartAction()
    {
        open = true;
        StartAction_();
    }

    public override void StartReverseAction()
    {
        open = false;
        StartAction_();
    }

    private void StartAction_()
    {
        targetDistance = open ? pullDistance : 0;
        if(open || pushableAfterPull)
        {
            // Stopping every coroutine cancels any pull or auto push-back still in progress, so
            // only one run moves the transform, and the new run starts from the current position.
            StopAllCoroutines();
            StartCoroutine(pull());
        }
    }

    public override bool ActionStopped()
    {
        return !coroutineIsRunning;
    }

    /// <summary>
    /// Animates this transform to the pull position
    /// </summary>
    public IEnumerator pull(bool repeat = false)
    {
        coroutineIsRunning = true;

        float time = 0;

        Vector3 startPos = pullTransform.localPosition;
        Vector3 endPos = pullTransform.localPosition;

        switch(_axis)
        {
            case PullAxis.X:
                endPos.x = localAxis + targetDistance;
                break;
            case PullAxis.Y:
                endPos.y = localAxis + targetDistance;
                break;
            case PullAxis.Z:
                endPos.z = localAxis + targetDistance;
                break;
        }

        while(coroutineIsRunning)
        {
            // With _pullDuration at 1, the eased input reaches 1 after about one second; with 2,
            // it takes about two seconds.
            time += Time.deltaTime / _pullDuration;
            pullTransform.localPosition = Vector3.Lerp(startPos, endPos, TTEasing.EaseInOut(time, _easingType));

            yield return MQGameManager.MaintainCoroutines();

            // The run finishes once the position is within 0.001 of the target.
            if(TTApproximately.Approximately(pullTransform.localPosition, endPos, 0.001f))
            {
                coroutineIsRunning = false;
                pullTransform.localPosition = endPos;
            }
        }

        pullTransform.localPosition = endPos;

        // The repeat flag marks the return run so it does not start another one. Open and
        // targetDistance are reset to describe the closed position.
        if(autoPushBack && !repeat)
        {
            open = false;
            targetDistance = 0;
            StartCoroutine(pull(true));
        }
    }
}
