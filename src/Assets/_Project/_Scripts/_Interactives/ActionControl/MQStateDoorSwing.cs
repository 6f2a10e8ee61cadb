/*
 * Rocks a door away from its closed yaw and back while in Swing state. The angle is a sine clamped
 * at zero whose phase grows by _speed degrees per second. Swings are counted so the door can stop
 * after _swingsBeforeNoSwing. The sibling interact trigger is disabled while a swing is in
 * progress, and a swing in progress always runs back to zero before the door rests.
 */
using UnityEngine;

public class MQStateDoorSwing : TTStateMachineBehaviour<DoorSwingState>
{
    float _angle;
    float _angInc;
    Vector3 _angleVector = new Vector3(0,0,0);
    public float _distance=15;
    public float _speed=100;
    public bool _flip;
    public int _swingsBeforeNoSwing;
    int _swings;
    public AudioClip _doorOpen;
    public AudioClip _doorClose;
    bool _inProgress;
	MQStateTriggerInteract _stateTriggerInteract;
	MQStateDoor _stateDoor;

    protected override void OnStart()
    {
		_stateTriggerInteract = GetComponent<MQStateTriggerInteract> ();
		_stateDoor = GetComponent<MQStateDoor> ();
    }

    void Swing_EnterState()
    {
        _swings = 0;
        _angInc = 0;
    }

    void All_Update()
    {
		// An opening door cancels the swinging.
		if ( _stateDoor.activeState == DoorState.Opening )
		{
			activeState = DoorSwingState.NoSwing;
		}

		if ( _inProgress == true )
		{
			_stateTriggerInteract.enabled = false;
		}
        else
		{
			_stateTriggerInteract.enabled = true;
		}

        // A limit of 0 means the door swings without limit.
        if ( _swings >= _swingsBeforeNoSwing && _swingsBeforeNoSwing != 0 )
		{
            activeState = DoorSwingState.NoSwing;
		}

        if ( activeState == DoorSwingState.NoSwing && _inProgress == false )
		{
            return;
        }

        // A new swing starts only when the door zone is None, but a swing already under way is
        // allowed to finish.
        if ( MQDoorZoneManager.instance.currentZone != MQDoorZoneManager.DoorZone.None && _inProgress == false )
		{
            return;
        }

        _inProgress = true;

        // With _speed 100 and _distance 15, the phase takes 1.8 s to cross 0 to 180 degrees and
        // peaks at 15 degrees. The next 1.8 s of negative sine is clamped to 0, which holds the
        // door shut between swings.
        _angInc += _speed * Time.deltaTime;

        float ang = Mathf.Sin(_angInc * Mathf.Deg2Rad);
        
        if (ang < 0.0f) ang = 0.0f;

        float oldAngle = _angle;
        _angle = ang * _distance;

        // A swing is counted when the angle leaves zero, and the in-progress flag clears when it
        // returns to zero.
        if (_angle > 0.0f && oldAngle <= 0.0f)
            _swings++;

        if (_angle <= 0.0f && oldAngle > 0.0f)
            _inProgress = false;

        if ( _flip == false )
		{
            _angleVector.y = _stateDoor._doorYawClosed + _angle;
        }
		else
		{
            _angleVector.y = _stateDoor._doorYawClosed - _angle;
        }

        transform.localEulerAngles = _angleVector;
    }
}
