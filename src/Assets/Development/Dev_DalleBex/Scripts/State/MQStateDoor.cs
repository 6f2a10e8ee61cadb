/*
 * Drives a hinged door through the DoorState machine. An interaction picks Opening or Closing from
 * the previous state, a locked door rattles and falls back to Closed, and an opening door first
 * moves the player out of its swing arc before MQTransformActionRotate turns it. Callbacks from
 * the rotate action set Opened or Closed at the end of each move, and each move reports the open
 * fraction to the front and back zones. Awake creates the FMOD event and Start finds the handles
 * and the player, but the zone components are filled in only on HouseLoaded, so zone updates need
 * that event first.
 */
using UnityEngine;
using FMOD.Studio;
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;

using TTSDK;


[TTKeepEnabledWhenInvisible()]
[RequireComponent(typeof(MQHoverableBehaviour))]
[RequireComponent(typeof(MQStateLocked))]
[RequireComponent(typeof(MQTransformActionRotate))]
public class MQStateDoor : MQUnseenStateBehaviour<DoorState> {

	#region Variables

	/// <summary>
	/// The key under which MQDoorManager indexes this door.
	/// </summary>
	public MQDoorManager.Door _name;
	
	[EventRef]
	private const string _audioEvent="event:/SFX/Player SFX/Hand Foley/Doors (standard)";
	private GameObject _doorHandleFront;
	private GameObject _doorHandleBack;
	private MQTransformActionRotate _doorHandleActionFront;
	private MQTransformActionRotate _doorHandleActionBack;
	public MQZoneManager.Zone _frontZone;
	private MQZone _frontZoneComponent;
	public MQZoneManager.Zone _backZone;
	private MQZone _backZoneComponent;
	private EventInstance _audioInstance;
	private ParameterInstance _audioParamState;
	private ParameterInstance _audioParamSpeed;

	private MQTransformActionRotate _transformScript;
	private MQStateDoorRotateBehaviour _stateDoorRotateBehaviour;
	private MQStateDoorHandleSwing _stateDoorHandleSwing;
	private GameObject _player;
	private CharacterController _controller;
	private MQStateLocked _stateLocked;


	/// <summary>
	/// Set by Opening_EnterState from the player's bearing: either inside the arc between the
	/// closed and open yaw, or within 25 degrees beyond the open side.
	/// </summary>
	private bool _playerWithinDoorAngle;
	private bool _playerJustOutsideDoorAngle;
	private bool _doorOpen;
	/// <summary>
	/// The horizontal distance from the hinge inside which the player stands in the swing, and also
	/// the length of the door line used in Opening_Update.
	/// </summary>
	private float _doorRadius=1.5f;
	/// <summary>
	/// This is 1 when the door turns by positive yaw and 0 once GetLatestRotationValues has seen a
	/// reversed rotation; nothing in this class sets it back to 1.
	/// </summary>
	private int _opensClockwise=1;
	private float _doorYawOpen;
	/// <summary>
	/// The local yaw of the closed door, from which the open yaw is derived.
	/// </summary>
	public float _doorYawClosed;
	
	public float _ajarAngle=15;

	private float _tooCloseToDoorDistance=0.5f;
	/// <summary>
	/// While true, Opening_Update holds the door shut until the player is clear of the swing.
	/// </summary>
	private bool _tooCloseToDoor=true;

	/// <summary>
	/// Cleared for a single transition when the next state is silent, then reset to true.
	/// </summary>
	private bool _playAudioOnNextState=true;

	private MQHoverableBehaviour _hover;
	#endregion

	#region States

 	/// <summary>
 	/// True while the rotate action is turning the door, and false if no rotate component is
 	/// present.
 	/// </summary>
 	public bool isdoorMoving {
		 get {
			return _transformScript ? _transformScript.isRotating : false;
		}
	}

	protected override void OnAwake() {
		_stateLocked=GetComponent<MQStateLocked>();
		_transformScript=base.GetComponent<MQTransformActionRotate>();
		_stateDoorRotateBehaviour=base.GetComponent<MQStateDoorRotateBehaviour>();
		_stateDoorHandleSwing = base.GetComponent<MQStateDoorHandleSwing>();
        _hover = base.GetComponent<MQHoverableBehaviour>();
		// The door drives the handle swing itself: the handle swings even with the player close by
		// and stops after two swings.
		if(_stateDoorHandleSwing) {
			_stateDoorHandleSwing.enabled=true;
			_stateDoorHandleSwing._delaySwingIfPlayerClose=false;
			_stateDoorHandleSwing._swingsBeforeNoSwing=2;
		}


		// Play audio as we come out of preview in the audio mixer
		_audioInstance=RuntimeManager.CreateInstance(_audioEvent);
		// State selects the sound variant, while Type is fed from the rotate behaviour's state by
		// SetDoorSpeed.
		_audioInstance.getParameter("State", out _audioParamState);
		_audioInstance.getParameter("Type", out _audioParamSpeed);
		FMOD.ATTRIBUTES_3D attributes = RuntimeUtils.To3DAttributes(this.gameObject);
        _audioInstance.set3DAttributes(attributes);

	}

    protected override void OnStart() {
		Transform handleFront = base.transform.FindChildWithName("Door_Handle_Front");
		if(handleFront) {
			_doorHandleFront = handleFront.gameObject;
			_doorHandleActionFront=_doorHandleFront.GetComponent<MQTransformActionRotate>();
			if(_stateDoorHandleSwing) {
				_stateDoorHandleSwing._handleFront=handleFront;
			}
		}
		Transform handleBack = base.transform.FindChildWithName("Door_Handle_Back");
		if(handleBack) {
			_doorHandleBack = handleBack.gameObject;
			_doorHandleActionBack=_doorHandleBack.GetComponent<MQTransformActionRotate>();
			if(_stateDoorHandleSwing) {
				_stateDoorHandleSwing._handleBack=handleBack;
			}
		}

		// MQPlayer must exist by the time this door starts.
		_player=MQPlayer.instance.gameObject;
		_controller=_player.GetComponent<CharacterController>();


		if(_hover!=null) {
			_hover.UpdateHoverText(_doorOpen ? "Close" : "Open");
		}
		_audioParamState.setValue(_doorOpen ? 0 : 0.5f);
		SetDoorSpeed(_stateDoorRotateBehaviour.activeState);


		MQGameManager.RegisterObserver(MQGameManager.Event.HouseLoaded,HouseHasLoaded);

		// Derives the open yaw now so that the arc test and the Opened snap have a value before
		// any interaction.
		GetLatestRotationValues();
	}

	void OnDestroy() {

		if(_audioInstance!=null) {
			_audioInstance.release();
			_audioInstance=null;
		}
	}
	#endregion

	/// <summary>
	/// Returns the fraction of the swing completed: the signed yaw gap to the closed pose divided
	/// by the full rotate distance, made positive and clamped to 0..1. For example, closed 90,
	/// distance 90 and current yaw 135 give DeltaAngle -45, then -0.5, then 0.5.
	/// </summary>
	public float GetDoorOpenPercentage() {
		if(_transformScript._rotateDistance == 0.0f) {
			return 0.0f; // We got a bad rotate value!
		}
		float value=Mathf.DeltaAngle(transform.localEulerAngles.y, _doorYawClosed);
		value/=_transformScript._rotateDistance;

		value=Mathf.Abs(value);
		return Mathf.Clamp(value,0.0f,1.0f);
	}

	/// <summary>
	/// Needs both zone components, which HouseHasLoaded fills in.
	/// </summary>
	private void NotifyZonesOfDoorChanges() {
		float open=GetDoorOpenPercentage();

		_frontZoneComponent.UpdateDoorParam(open);
		_backZoneComponent.UpdateDoorParam(open);		
	}

	/// <summary>
	/// The open yaw is the closed yaw plus the rotate distance, negated when the rotation is
	/// reversed. For example, closed 90 with distance 90 reversed gives an open yaw of 0 and marks
	/// the door as counter-clockwise.
	/// </summary>
	private void GetLatestRotationValues() {
		float r=Mathf.Abs(_transformScript._rotateDistance);
		if(_transformScript._reverseRotation) {
			r=r*-1;
			_opensClockwise=0;
		}
		_doorYawOpen=_doorYawClosed+r;
	}

	/// <summary>
	/// Ignores interaction while the door is mid-swing, so a click cannot restart or reverse the
	/// motion.
	/// </summary>
	protected override bool ShouldChangeToState(object newState) {
		DoorState state=(DoorState) (int) newState;
		if(state == DoorState.Interact) {
			if(activeState == DoorState.Closing || activeState == DoorState.Opening) {
				return false;
			}
		}
		return base.ShouldChangeToState(newState);
	}

	/// <summary>
	/// Picks the real transition from the state held before the interaction: closed, ajar or
	/// interacting leads to Opening, and opened leads to Closing.
	/// </summary>
	void Interact_EnterState() {
		_playAudioOnNextState=true;
		switch(lastActiveState) {
			case DoorState.Closing:
				break;
			case DoorState.Opening:
				break;
			case DoorState.Closed:
				// We were closed while interacting
				activeState=DoorState.Opening;
				break;
			case DoorState.Opened:
				// We were opened while interacting
				activeState=DoorState.Closing;
				break;
			case DoorState.ClosedAjar:
				// We were ajar while interacting
				activeState=DoorState.Opening;
				break;
			case DoorState.Interact:
				// We were interacting while interacting 
				activeState=DoorState.Opening;
				break;
		}
	}

	void Closing_EnterState() {

		if(lastActiveState == DoorState.Closed) {
			// This is our first load, just close automatically
			activeState=DoorState.Closed;
			return;
		}
		// Automatically play close audio if the next state is not silent.
		_playAudioOnNextState=!nextStateIsSilent;


		if(_transformScript) {
			
			// The callback is set before starting, so the end of the reverse rotation lands in
			// DoorHasClosed and then in Closed.
			_transformScript.actionFinishedDel=DoorHasClosed;
			_transformScript.StartReverseAction();
		}

		_doorOpen=false;
		// Re-arms the player clearance check for the next opening.
		_tooCloseToDoor=true;

		if(_hover!=null) {
			_hover.UpdateHoverText("Open");
		}
		NotifyZonesOfDoorChanges();

		if(_playAudioOnNextState) {

			// Play door swing audio
			float state = _stateDoorRotateBehaviour.activeState == DoorStateRotateBehaviour.Nudge ? 0.75f : 0;

			// Audio State 0.75 marks a nudge and 0 a normal close. The event is stopped first so
			// that a sound still playing restarts with the new values.
			_audioInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			_audioParamState.setValue(state);
			SetDoorSpeed(_stateDoorRotateBehaviour.activeState);
			_audioInstance.start();
		}
		_playAudioOnNextState=true;
	}

	void Opening_EnterState() {

		if(lastActiveState == DoorState.Opened) {
			// This is our first load, just open automatically
			activeState=DoorState.Opened;
			return;
		}

		// A locked door never starts rotating: it plays the locked sound, drops back to Closed and
		// sets the handle rattling.
		if(_stateLocked.CheckIsLocked()){
			_stateLocked.PlayLockedAudio();
			// Handle rattling the door by going back to closed:
			activeState = DoorState.Closed;
			if (_stateDoorHandleSwing) {
				_stateDoorHandleSwing.activeState = DoorHandleSwingState.On;
			}
			return;
		}

		// Refreshed in case the rotate action's distance or direction changed since the last open.
		GetLatestRotationValues();
		_playAudioOnNextState=!nextStateIsSilent;
		NotifyZonesOfDoorChanges();

		if(_playAudioOnNextState) {
			// Play door swing audio
			float state = _stateDoorRotateBehaviour.activeState == DoorStateRotateBehaviour.Nudge ? 0.75f : 0.5f;
			// Opening uses State 0.5 for a normal swing and 0.75 for a nudge.
			_audioInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			_audioParamState.setValue(state);
			SetDoorSpeed(_stateDoorRotateBehaviour.activeState);
			_audioInstance.start();
		}

		
		// Flip hover text
		if(_hover!=null) {
			_hover.UpdateHoverText("Close");
		}

		// Find out if we went through the door
		bool crossedZeroPoint=false;

		// Gives the player's bearing from the hinge in degrees: atan2(dx, dz) is 0 along +z and 90
		// along +x, then shifted by 90 and wrapped into 0..360. For example, a player along -x
		// gives -90+90 = 0, and a player along -z gives 180+90 = 270.
		float trueAngle=Mathf.Atan2( _controller.transform.position.x - base.transform.position.x,_controller.transform.position.z - base.transform.position.z) * Mathf.Rad2Deg;
		// So the base of this angle is at rotation 270
		trueAngle+=90;

		if(trueAngle<0) {
			crossedZeroPoint=true;
			trueAngle=360+trueAngle;
		}

		_playerWithinDoorAngle=false;
		_playerJustOutsideDoorAngle=false;

		// A counter-clockwise door has its open yaw below its closed yaw, so the arc is (open,
		// closed) and the 25 degree margin lies below the open yaw; a clockwise door mirrors this.
		if(_opensClockwise == 0) {
			if(trueAngle>_doorYawOpen && trueAngle<_doorYawClosed) {
				_playerWithinDoorAngle=true;
			}

			// This is how big we want the ray-cast window to be.
			if(!_playerWithinDoorAngle && trueAngle>(_doorYawOpen-25) && trueAngle<_doorYawClosed) {
				_playerJustOutsideDoorAngle=true;

				// Correct our angle so we can trigger distance testing:
				if(Mathf.Approximately(_doorYawOpen,0) && crossedZeroPoint) {
					trueAngle-=360;
				}
			}
		}
		else {
			if(trueAngle>_doorYawClosed && trueAngle<_doorYawOpen) {
				_playerWithinDoorAngle=true;
			}

			if(!_playerWithinDoorAngle && trueAngle>_doorYawClosed && trueAngle<(_doorYawOpen+25)) {
				_playerJustOutsideDoorAngle=true;
			}
		}


		// The player is not on the swing side, so the door can open right away.
		if(!_playerWithinDoorAngle && !_playerJustOutsideDoorAngle) {
			_tooCloseToDoor=false;	// Just to skip tooclose code
			return;
		}


		Vector3 dir=_controller.transform.position-base.transform.position;

		// Offset it to force a repeat of our approach path:
		Vector3 offsetDir = new Vector3(dir.x,0,dir.z);

		// Only the horizontal distance counts, and height is ignored.
		float dist = Mathf.Sqrt((dir.x*dir.x)+(dir.z*dir.z));
		if(dist<=_doorRadius) {
			// When the player is just outside the arc, they are pushed along the open-yaw
			// direction instead of straight away from the hinge; for example, an open yaw of 0
			// gives the direction (-1, 0, 0).
			if(_playerJustOutsideDoorAngle) {
				// If we've just missed, make it look like we're staring into the middle of the door
				Vector3 checkPos=base.transform.position;
				checkPos.x=base.transform.position.x -Mathf.Cos(_doorYawOpen*Mathf.Deg2Rad);
				checkPos.z=base.transform.position.z+Mathf.Sin(_doorYawOpen*Mathf.Deg2Rad);
				dir= checkPos-base.transform.position;
				offsetDir = new Vector3(dir.x,0,dir.z);
			}

			// The value 1.51 lands just beyond the 1.5 radius so that the distance check in
			// Opening_Update clears, and the player's height is kept.
			Vector3 closeToDoor=base.transform.position + (offsetDir.normalized*1.51f);
			closeToDoor.y=_controller.transform.position.y;

			// Moves the player over 0.75 seconds, then re-enters Opening through
			// DoorOpeningCallback, which runs the bearing test again from the new spot.
			IEnumerator c=TTCoroutines.MoveObject(_controller.transform,closeToDoor,0.75f, false, DoorOpeningCallback);
			

			base.StartCoroutine(c);
		}
		else {
			// We're far enough away, just open the door
			_tooCloseToDoor=false;
		}
	}

	void DoorOpeningCallback() {
		// Sometimes we'll get stuck behind a door, re-entering the opening
		// state once the player has been moved out of the way fixes most problems
		activeState=DoorState.Opening;
	}

	/// <summary>
	/// On each frame of Opening, waits until the player is outside the radius or at least 0.5 from
	/// the door line, starts the rotation once, and keeps the zones updated with the open fraction.
	/// </summary>
	void Opening_Update() {
		if(_tooCloseToDoor) {
			// Make sure the player is still close enough!
			Vector3 dir=_controller.transform.position-base.transform.position;
			float dist = Mathf.Sqrt((dir.x*dir.x)+(dir.z*dir.z));
			if(dist>_doorRadius) {
				_tooCloseToDoor=false;
			}
		}
		if(_tooCloseToDoor) {
			// Using a point-x,y and line-vector-xy get distance of player
			// to door plane.
			
			double[] point1=new double[2];
			double[] point2=new double[2];
			double[] player=new double[2];


            point1[0] = base.transform.position.x;
            point1[1] = base.transform.position.z;


			// The door line runs from the hinge for 1.5 units along a direction derived from the
			// door's yaw plus 90 degrees.
			point2[0] = point1[0] - Mathf.Sin((base.transform.rotation.eulerAngles.y+90) * Mathf.Deg2Rad)*_doorRadius;
            point2[1] = point1[1] - Mathf.Cos((base.transform.rotation.eulerAngles.y+90) * Mathf.Deg2Rad)*_doorRadius;

		
            player[0] = _controller.transform.position.x;
            player[1] = _controller.transform.position.z;


			// Measures the distance to the segment rather than the infinite line, so beyond either
			// end the distance to that end is used.
			double d = LineToPointDistance2D(point1,point2,player, true);
			if(d>=_tooCloseToDoorDistance) {
				_tooCloseToDoor=false;
			}
			else {
				// The player is still too close, so opening is skipped for this frame.
				return;
			}
		}




		// _doorOpen stops the rotation from being started again on later frames.
		if(!_tooCloseToDoor && !_doorOpen) {
			_doorOpen=true;
			// Let's open the door.
			if(_transformScript) {
				// The handles turn with the door and are turned back in DoorHasOpened.
				_transformScript.actionFinishedDel=DoorHasOpened;
				_transformScript.StartAction();				

				if(_doorHandleActionBack) {
					_doorHandleActionBack.StartAction();
				}

				if(_doorHandleActionFront) {
					_doorHandleActionFront.StartAction();
				}
			}
		}

		NotifyZonesOfDoorChanges();

	}

	void Closed_EnterState() {		
		// Snaps to the closed yaw whether or not the door was animating, for example when a locked
		// door falls back to Closed.
		transform.localEulerAngles=new Vector3(0,_doorYawClosed,0);
		ResetDoorRotateSpeed();
		_doorOpen=false;
		_tooCloseToDoor=true;

		// A locked door keeps whatever hover text it already had.
		if(_hover!=null && _stateLocked.activeState != LockedState.Locked) {
			_hover.UpdateHoverText("Open");
		}
	}

	void Opened_EnterState() {		

		GetLatestRotationValues();
		// Snaps to the freshly derived open yaw.
		transform.localEulerAngles=new Vector3(0,_doorYawOpen,0);
		ResetDoorRotateSpeed();
		_doorOpen=true;
		_playAudioOnNextState=true;

		if(_hover!=null) {
			_hover.UpdateHoverText("Close");
		}

	}

	void ClosedAjar_EnterState() {	
		// Maps _opensClockwise of 1 or 0 to +1 or -1, so with the default of 15 the door rests 15
		// degrees into its opening direction.
		int dir=_opensClockwise*2-1;
		transform.localEulerAngles=new Vector3(0,_doorYawClosed+(_ajarAngle*dir),0);

		_playAudioOnNextState=true;
		_doorOpen=false;


		if(_hover!=null) {
			_hover.UpdateHoverText("Open");
		}
	}

	void DoorHasOpened() {
		if(_doorHandleActionBack) {
			_doorHandleActionBack.StartReverseAction();
		}

		if(_doorHandleActionFront) {
			_doorHandleActionFront.StartReverseAction();
		}

		activeState=DoorState.Opened;
	}

	void DoorHasClosed() {
		NotifyZonesOfDoorChanges();
		activeState=DoorState.Closed;
	}


	private void ResetDoorRotateSpeed() {
		Debug.Log("REsetting door speed ");

		// Only a one-shot rotate behaviour is set back to Normal after a move ends.
		if(_stateDoorRotateBehaviour && _stateDoorRotateBehaviour.onceOnly) {
			_stateDoorRotateBehaviour.activeState=DoorStateRotateBehaviour.Normal;
		}
	}
    /// <summary>
    /// Feeds the integer value of the rotate behaviour's state to the Type parameter. Nudge leaves
    /// the previous value in place, because nudges are marked through the State parameter instead.
    /// </summary>
    public void SetDoorSpeed(DoorStateRotateBehaviour speed) {
		if(_audioParamSpeed!=null) {
			if(speed!=DoorStateRotateBehaviour.Nudge ) {
				_audioParamSpeed.setValue((int)speed);
			}
		}
	}

	/// <summary>
	/// The value is clamped to 0..100 before it reaches the FMOD Creak Chance parameter.
	/// </summary>
	public void SetCreakChance(float percentage) {
		percentage = Mathf.Clamp(percentage,0,100);
	_audioInstance.setParameterValue("Creak Chance",percentage); 
	}
	
	public float GetCreakChance() {
		float creakChance = 0;

		_audioInstance.getParameterValue("Creak Chance", out creakChance);
		return creakChance;
	}

	public void setLocked(bool locked) {
		_stateLocked.activeState = locked ? LockedState.Locked : LockedState.Unlocked;
	}
	
	/// <summary>
	/// The zone components resolve only once the house has loaded, and the first notification
	/// follows at once.
	/// </summary>
	private void HouseHasLoaded(MQGameManager.Event eventType) {
		_frontZoneComponent= MQZoneManager.instance.GetZoneComponent(_frontZone);
		_backZoneComponent= MQZoneManager.instance.GetZoneComponent(_backZone);
		NotifyZonesOfDoorChanges();

	}

	/// <summary>
	/// Returns the dot product of AB and BC, which is positive when C lies beyond B along the
	/// direction from A to B.
	/// </summary>
	private static double DotProduct(double[] pointA, double[] pointB, double[] pointC) {
		double[] AB = new double[2];
		double[] BC = new double[2];
		AB[0] = pointB[0] - pointA[0];
		AB[1] = pointB[1] - pointA[1];
		BC[0] = pointC[0] - pointB[0];
		BC[1] = pointC[1] - pointB[1];
		double dot = AB[0] * BC[0] + AB[1] * BC[1];
	
		return dot;
	}
  
	/// <summary>
	/// Returns the z component of AB x AC, which is twice the signed area of the triangle, so
	/// dividing it by |AB| gives the signed perpendicular distance of C from the line.
	/// </summary>
	private static double CrossProduct(double[] pointA, double[] pointB, double[] pointC) {
		double[] AB = new double[2];
		double[] AC = new double[2];
		AB[0] = pointB[0] - pointA[0];
		AB[1] = pointB[1] - pointA[1];
		AC[0] = pointC[0] - pointA[0];
		AC[1] = pointC[1] - pointA[1];
		double cross = AB[0] * AC[1] - AB[1] * AC[0];

		return cross;
	}

	private static double Distance(double[] pointA, double[] pointB) {
		double d1 = pointA[0] - pointB[0];
		double d2 = pointA[1] - pointB[1];
	
		// Computed at float precision through Mathf.Sqrt.
		return Mathf.Sqrt((float)(d1 * d1 + d2 * d2));
	}

	/// <summary>
	/// For example, with A(0,0), B(1.5,0) and C(2,1), dot1 = 1.5*0.5 = 0.75 &gt; 0, so the result
	/// is |BC| = 1.118 instead of the perpendicular 1. A and B must differ, or the division by a
	/// zero length gives infinity or NaN.
	/// </summary>
	private static double LineToPointDistance2D(double[] pointA, double[] pointB, double[] pointC, 
		 bool isSegment) {
			double dist = CrossProduct(pointA, pointB, pointC) / Distance(pointA, pointB);
		
			if (isSegment) {
			double dot1 = DotProduct(pointA, pointB, pointC);

			if (dot1 > 0) {
			return Distance(pointB, pointC);
			}
			
			
			// The mirror check: when C lies before A, the distance to A is used.
			double dot2 = DotProduct(pointB, pointA, pointC);
			if (dot2 > 0) {
				return Distance(pointA, pointC);
			}
		}
		return Mathf.Abs((float)dist);
	}
}
