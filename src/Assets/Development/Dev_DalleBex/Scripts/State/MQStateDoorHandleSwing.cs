using UnityEngine;

using TTSDK;

/// <summary>
/// Swings both handles about local z on the positive half of a sine wave, counting the swings.
/// </summary>
public class MQStateDoorHandleSwing : TTStateMachineBehaviour<DoorHandleSwingState> {

	public Transform _handleFront;
	public Transform _handleBack;

	float _angle;
	float _angInc;

	public bool _flip;
	public float _distance=15f;

	public float _speed=100f;
	public int _swingsBeforeNoSwing;		// Useful for example in the basement door latch.
	private int _swings;

	private Vector3 _angleVector = new Vector3(0.0f, 0.0f, 0.0f);
	public AudioClip _doorOpen;
	public AudioClip _doorClose;
	private bool _inProgress;
	private bool _swingStart=true;
	private  MQStateTriggerInteract _stateTriggerInteract;
	private MQStateDoor _stateDoor;
	
	public bool _delaySwingIfPlayerClose=true;

	protected override void OnStart() {
		_stateTriggerInteract=GetComponent<MQStateTriggerInteract>();
		_stateDoor=GetComponent<MQStateDoor>();
	}

	void On_EnterState() {
		_swings=0;	
		_angInc=0;
	}

	void All_Update() {

		
		// The handle swing always switches off once the door starts opening.
		if(_stateDoor.activeState == DoorState.Opening) {
			activeState=DoorHandleSwingState.Off;
		}

		if(_inProgress) {
			// Interaction is disabled while a swing is in progress.
			_stateTriggerInteract.enabled=false;
		}
		else {
			_stateTriggerInteract.enabled=true;
		}

		// Turn off automatically if we run out of swings
		if(_swings >= _swingsBeforeNoSwing && _swingsBeforeNoSwing!=0 ) {
			activeState=DoorHandleSwingState.Off;
		}

		// Shutup if we're off, but always finish our message.
		if(activeState == DoorHandleSwingState.Off && !_inProgress ) {
			return;
		}

		// Don't start swinging if the player is close to a zone
		if(_delaySwingIfPlayerClose && MQDoorZoneManager.instance.currentZone != MQDoorZoneManager.DoorZone.None && !_inProgress ) {
			return;
		}
		

		_inProgress=true;

		float speed=_speed;

		// Speed up our first move 
		if(_swingStart) {
			// Doubled until the handle first reaches its full angle.
			speed= _speed*2;
		}
		// Using sin normalized and offset it by 0 to 1 draw
		_angInc+=speed*Time.deltaTime;
		float value=Mathf.Sin(_angInc*Mathf.Deg2Rad);
		// Clamp it to positive:
		if(value<0) {
			value=0;
		}

		float lastAngle=_angle;

		_angle=value*_distance;
		
		// One swing is counted each time the handle rises from rest.
		if(_angle>0 && lastAngle<=0) {
			_swings++;
			_swingStart=true;
		}

		if(Mathf.Abs(_angle)>=_distance-0.1f) {
			_swingStart=false;
		}
		// Returning to rest ends the swing.
		if(_angle<=0 && lastAngle>0) {
			// End the animation
			_inProgress=false;
		}

		if(!_flip) {
			_angleVector.z = 0.0f + _angle;
		} else {
			_angleVector.z = 0.0f - _angle;
		}
		_handleFront.localEulerAngles = _angleVector;
		_handleBack.localEulerAngles = _angleVector;


    }
}
