/*
 * Moves the player's head into a fixed pose while in the Posing state. Entering the state detaches
 * the head, optionally moves the controller to the exit point's x and z, animates the head to
 * _poseTransform over one second and hands control away from the player. A static _playerPose
 * allows one posing instance at a time: a new pose switches the previous one to NotPosing and
 * takes over the Cancel input. Once the head arrives, control returns, and walking _unposeDistance
 * away on the ground plane or pressing Cancel ends the pose. Leaving the state reparents the head
 * and moves it back to its saved local position.
 */
using UnityEngine;

[TTStateMachineLiveEditor(false)]
public class MQPlayerPose : TTStateMachineBehaviour<PlayerPoseState>
{
	static MQPlayerPose _playerPose = null;
	public Transform _poseTransform;
	public Transform _poseExitTransform;
	public float _unposeDistance		= 0.3f;
	public bool _rotateHead				= true;
	GameObject _player					= null;
	GameObject _head					= null;
	GameObject _body					= null;
	CharacterController _controller		= null;
	Vector3 _startingHeadPosition		= default ( Vector3 );
	TTMoveScript _moveScript			= null;
	TTMouseLook _mouseLook				= null;
	Vector3 _headPosition				= default ( Vector3 );
	Vector3 _poseStartPosition			= default ( Vector3 );

	protected override void OnStart()
	{
		_player						= GameObject.Find("Player");
		_head						= GameObject.Find("Player/Head");
		_body						= GameObject.Find("Player/Body");
		_controller					= _player.GetComponent<CharacterController>();
		_moveScript					= _body.GetComponent<TTMoveScript>();
		_mouseLook					= _head.GetComponent<TTMouseLook>();
		_headPosition				= _head.transform.localPosition;

		activeState						= PlayerPoseState.NotPosing;
	}
	
	private void Posing_EnterState()
	{
		Debug.Log ( "MQPlayerPose Posing_EnterState" );

		// Another instance is still posing; its Cancel handler is removed and it is switched to
		// NotPosing before this one takes over.
		if ( _playerPose != null )
		{
			TTInputManager.Remove ( "Cancel", _playerPose.Cancel );
			_playerPose.activeState = PlayerPoseState.NotPosing;
		}
	
		_playerPose									= this;
		TTInputManager.Register ( "Cancel", Cancel );

		_head.transform.parent						= null;

		if ( _poseExitTransform )
		{
			_controller.transform.position			= new Vector3 ( _poseExitTransform.position.x, _controller.transform.position.y, _poseExitTransform.position.z );
		}

		// Recorded after the optional move, so with no exit transform the walk-away distance is
		// measured from here.
		_poseStartPosition							= _controller.transform.position;
		StartCoroutine ( TTCoroutines.MoveObject ( _head.transform, new Vector3 ( _poseTransform.position.x, _poseTransform.position.y, _poseTransform.position.z ), 1f, false ) );

		if ( _rotateHead )
		{
			Vector3 rotation						= _poseTransform.rotation.eulerAngles;
			StartCoroutine ( TTCoroutines.RotateObjectToTargetRotation ( _head.transform, rotation, 1f, true, null ) );
		}

		_moveScript.EnablePlayerControl				( false );
		_mouseLook.controlledExternally				= true;
	}
	
	private void Posing_Update()
	{
		// Until the head is within 0.001 of the pose, movement stays disabled and walking cannot
		// end the pose.
		if ( TTApproximately.Approximately ( _head.transform.position, _poseTransform.position, 0.001f ) )
		{
			if ( !_moveScript.playerControlEnabled )
			{
				_moveScript.EnablePlayerControl			( true );
				_mouseLook.controlledExternally			= false;
			}

			Vector3 diff								= _controller.transform.position - ( _poseExitTransform ? _poseExitTransform.position : _poseStartPosition );
			// Only x and z count. A diff of (0.2, 1, 0.3) gives about 0.36, which passes the 0.3
			// default.
			float groundDist							= Mathf.Sqrt ( diff.x * diff.x + diff.z * diff.z );

			if ( groundDist >= _unposeDistance )
				activeState	= PlayerPoseState.NotPosing;
		}
	}
	
	private void Posing_ExitState()
	{
		Debug.Log ( "exit pose" );

		_playerPose											= null;
		TTInputManager.Remove ( "Cancel", Cancel );
		// Removes the pose's euler angles from the controller's rotation before the head is
		// reparented with its world transform kept.
		_controller.transform.rotation						= Quaternion.Euler ( _controller.transform.rotation.eulerAngles - _poseTransform.rotation.eulerAngles );
		_head.transform.SetParent							( _player.transform, true );

		StartCoroutine ( TTCoroutines.MoveObject ( _head.transform, _headPosition, 0.5f, true ) );
	}
	
	/// <summary>
	/// Cancel handler registered while posing; it always ends the pose.
	/// </summary>
	public bool Cancel ( TTInputManager.Action action )
	{
		activeState = PlayerPoseState.NotPosing;
		return true;
	}
}
