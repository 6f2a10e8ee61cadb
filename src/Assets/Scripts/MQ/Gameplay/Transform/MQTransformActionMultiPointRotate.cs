/*
 * Rotates a transform through a serialized list of steps, each turning about one local axis by a
 * set angle with its own duration and easing. Each trigger runs one coroutine that eases from the
 * current rotation to that step's target and then moves the step index. Passing the last step sets
 * an end flag that flips the turn direction, and from then on the loop format decides how the
 * index moves. Triggers are ignored while a rotation runs, and also after the end once the format
 * is Stop.
 */
using UnityEngine;
using System.Collections;

public class MQTransformActionMultiPointRotate : MQTransformAction {

    public Transform _rotateTransform;

    public enum RotationLoopFormat
    {
        Stop,
        Reverse,
        Reset,
    }

    /// <summary>
    /// A single rotation step with its own speed, axis and easing.
    /// </summary>
    [System.Serializable()]
    public struct RotationAxis
    {
        [SerializeField()] Axis _axis;
        /// <summary>
        /// This value divides elapsed seconds to form the easing input; with 2, one second gives an
        /// input of 0.5.
        /// </summary>
        [SerializeField()] float _rotationSpeed;
        /// <summary>
        /// The angle in degrees added to the chosen Euler component, or subtracted from it after
        /// the end has been hit.
        /// </summary>
        [SerializeField()] float _rotation;
        [SerializeField()] TTEasing.Type _easing;

        public RotationAxis (float rot, float rotSpeed, Axis axis, TTEasing.Type easing)
        {
            _axis = axis;
            _rotationSpeed = rotSpeed;
            _rotation = rot;
            _easing = easing;
        }

        public float rotation
        {
            get{return _rotation;}
            set{_rotation = value;}
        }
        public float rotationSpeed
        {
            get{return _rotationSpeed;}
            set{_rotationSpeed = value;}
        }

        public Axis axis
        {
            get{return _axis;}
            set{_axis = value;}
        }

        public TTEasing.Type easing
        {
            get{return _easing;}
            set{_easing = value;}
        }
    }

    public enum Axis
    {
        X,
        Y,
        Z
    }

    public RotationAxis[] _steps;

    /// <summary>
    /// Index of the next step to play. The clamping at the end of rotate keeps it between 0 and
    /// _steps.Length - 1, and _steps must hold at least one step because rotate indexes it at once.
    /// </summary>
    private int _stepIndex;
    public int stepIndex{get{return _stepIndex;}}

    public RotationLoopFormat _format;

    /// <summary>
    /// Set when the index runs past the last step; while it is set, each step's angle is applied in
    /// the opposite direction. It is cleared when the index drops below zero or by the Reset
    /// format.
    /// </summary>
    private bool _hasHitEnd;


    protected bool _coroutineIsRunning;


    protected void Start()
    {
        if(_rotateTransform == null)
        {
            _rotateTransform = transform;
        }

       _stepIndex = 0;
    }

    /// <summary>
    /// Tell the rotation event to begin it's rotation
    /// </summary>
    public void triggerRotation(bool clockwise = true)
    {
        if(_coroutineIsRunning || (_hasHitEnd && _format == RotationLoopFormat.Stop))
        {
            return;
        }

        StartCoroutine(rotate(clockwise));
    }

    /// <summary>
    /// Starts a forward rotation
    /// </summary>
    public override void StartAction()
    {
        triggerRotation();   
    }

    /// <summary>
    /// Starts a reverse rotation
    /// </summary>
    public override void StartReverseAction()
    {
        triggerRotation(false);
    }

    public override bool ActionStopped()
    {
        return !_coroutineIsRunning;
    }

    /// <summary>
    /// Do a single rotation as defined by the rotation steps
    /// </summary>
    public IEnumerator rotate(bool clockwise)
    {
        _coroutineIsRunning = true;

        float time = 0;
        Quaternion startRot = _rotateTransform.localRotation;
        // A counter-clockwise trigger negates the angle, and the end flag negates it again. With a
        // step of 90: clockwise before the end gives +90, clockwise after the end gives -90, and
        // counter-clockwise after the end gives +90.
        float rotationDistance = _steps[stepIndex].rotation;
        if(!clockwise)
        {
            rotationDistance *= -1;
        }

        Vector3 targetRotEuler = startRot.eulerAngles;

        // Only the step's axis changes; the other Euler components keep their current values.
        if(_steps[_stepIndex].axis == Axis.X)
        {
            targetRotEuler.x = !_hasHitEnd ? targetRotEuler.x + rotationDistance : targetRotEuler.x - rotationDistance;
        }
        if(_steps[_stepIndex].axis == Axis.Y)
        {
            targetRotEuler.y = !_hasHitEnd ? targetRotEuler.y + rotationDistance : targetRotEuler.y - rotationDistance;
        }
        if(_steps[_stepIndex].axis == Axis.Z)
        {
            targetRotEuler.z = !_hasHitEnd ? targetRotEuler.z + rotationDistance : targetRotEuler.z - rotationDistance;
        }


        Quaternion targetRotation = new Quaternion();
        targetRotation.eulerAngles = targetRotEuler;

        while(_coroutineIsRunning)
        {
            time += Time.deltaTime;
            // Progress is elapsed time divided by rotationSpeed and passed through the step's
            // easing.
            _rotateTransform.localRotation = Quaternion.Lerp(startRot, targetRotation, TTEasing.EaseInOut(time / _steps[stepIndex].rotationSpeed, _steps[stepIndex].easing));

            yield return MQGameManager.MaintainCoroutines();

            // The loop ends once the rotation is within 0.01 of the target, and the rotation is
            // then snapped onto the target.
            if(TTApproximately.Approximately(_rotateTransform.localRotation, targetRotation, 0.01f))
            {
                _rotateTransform.localRotation = targetRotation;
                _coroutineIsRunning = false;
            }
        }

        //ONLY when we reached the end and finished a rotation should we actually change the loop format
        //If we weren't then no changes need to occur, we have already made on ongoing rotation
        if(_hasHitEnd)
        {
            switch(_format)
            {
                case RotationLoopFormat.Stop: //Do nothing
                    break;

                // Reverse undoes the steps in the opposite order. With 3 steps and clockwise
                // triggers, steps 0, 1, 2 turn forward, then 2, 1, 0 turn back, then the cycle
                // repeats.
                case RotationLoopFormat.Reverse:
                    if(clockwise)
                    {
                        _stepIndex--;
                    }
                    else
                    {
                        _stepIndex++;
                    }
                    break;

                // Reset turns the last step back once more and then restarts forward from step 0.
                // With 3 steps the order is 0, 1, 2 forward, 2 back, then 0, 1, 2 forward again.
                case RotationLoopFormat.Reset:
                    _hasHitEnd = false;
                    _stepIndex = 0;
                    break;

                default:
                    break;
            }
        }
        else
        {
            if(clockwise)
            {
                _stepIndex ++;
            }
            else
            {
                _stepIndex --;
            }
        }

       

        // Running off the end sets the end flag and replays the last step. Dropping below zero
        // clears the flag and restarts at step 0, so repeated counter-clockwise triggers at the
        // start keep replaying step 0.
        if(_stepIndex == _steps.Length)
        {
            _hasHitEnd = true;
            _stepIndex--;
        }
        else if(_stepIndex < 0)
        {
            _hasHitEnd = false;
            _stepIndex ++;
        }
    }
}
