/*
 * Sets the speed, angle and easing of a sibling MQTransformActionRotate from the door's
 * rotate-behaviour state. Every state entry writes all three values, and OnAwake applies the
 * values for the state the door starts in.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(MQTransformActionRotate))]
[RequireComponent(typeof(MQStateDoor))]
[TTStateMachineLiveEditorAttribute(false)]
public class MQStateDoorRotateBehaviour : TTStateMachineBehaviour<DoorStateRotateBehaviour>
{
    MQTransformActionRotate _transformActionRotate;
    MQStateDoor _stateDoor;
    public bool onceOnly = true;
    /// <summary>
    /// Looked up on first use and then cached, so the state handlers also work when OnAwake calls
    /// them. RequireComponent ensures the component is present.
    /// </summary>
    MQTransformActionRotate transformActionRotate
    {
        get{
            if(!_transformActionRotate) _transformActionRotate = GetComponent<MQTransformActionRotate>();
            return _transformActionRotate;
        }
    }
    MQStateDoor stateDoor
    {
        get{
            if(!_stateDoor) _stateDoor = GetComponent<MQStateDoor>();
            return _stateDoor;
        }
    }

    /// <summary>
    /// There is no branch for SlowAjar, so a door that starts in SlowAjar gets the Normal values
    /// until SlowAjar is entered.
    /// </summary>
    protected override void OnAwake()
    {
        if( activeState == DoorStateRotateBehaviour.Fast ) Fast_EnterState();
        else if( activeState == DoorStateRotateBehaviour.Slow ) Slow_EnterState();
        else if( activeState == DoorStateRotateBehaviour.Nudge ) Nudge_EnterState();
        else Normal_EnterState();
    }

    void Normal_EnterState()
    {
        transformActionRotate._rotateDuration = 1f;
        transformActionRotate._rotateDistance = 90f;
        transformActionRotate._easingType     = TTEasing.Type.Sine;
    }

    void Slow_EnterState()
    {
        // Slow: a 90 degree turn over 3 seconds, three times the Normal duration.
        transformActionRotate._rotateDuration = 3f;;
        transformActionRotate._rotateDistance = 90f;
        transformActionRotate._easingType     = TTEasing.Type.Sine;
    }

    void Fast_EnterState()
    {
        transformActionRotate._rotateDuration = 0.35f;
        transformActionRotate._rotateDistance = 90f;
        transformActionRotate._easingType     = TTEasing.Type.Sine;
    }

    /// <summary>
    /// Nudge: a 7 degree turn in 0.2 seconds, much smaller than a full opening.
    /// </summary>
    void Nudge_EnterState()
    {
        transformActionRotate._rotateDuration = 0.2f;
        transformActionRotate._rotateDistance = 7f;
        transformActionRotate._easingType     = TTEasing.Type.Sine;
    }

    /// <summary>
    /// SlowAjar: a 30 degree turn over 3 seconds, a third of a full opening.
    /// </summary>
    void SlowAjar_EnterState()
    {
        transformActionRotate._rotateDuration = 3f;;
        transformActionRotate._rotateDistance = 30f;
        transformActionRotate._easingType     = TTEasing.Type.Sine;
    }
}
