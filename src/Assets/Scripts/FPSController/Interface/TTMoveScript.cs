/*
 * Drives a first-person character. Each frame, Update turns a two-axis input into a smoothed
 * planar velocity while grounded, subtracts a fixed gravity term, scales the result by the sprint
 * or crouch multiplier and moves the parent CharacterController. Sprint and crouch arrive as press
 * and release callbacks registered with TTInputManager under action names that are set before
 * Start, or through the setters afterwards. The Crouch and Stand coroutines slide the head between
 * its standing height, captured in Start, and a lowered height. Head bob only writes the head
 * while it sits near standing height. Update reads inputAction whenever control is enabled and
 * grounded, so it must be assigned by then.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using InControl;

public class TTMoveScript : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so instance returns whichever object awoke last.
	/// </summary>
	private static TTMoveScript _instance; 

	private CharacterController _controller;

	private PlayerTwoAxisAction _inputAction;
	
	private string _sprintAction;
	private bool _sprinting;

	public enum CrouchMode
	{
		Disabled,
		Toggle,
		Hold
	}
	
	/// <summary>
	/// Disabled also clears _crouching every Update, so a leftover crouch flag stops slowing
	/// movement.
	/// </summary>
	public CrouchMode _crouchMode;
	private bool _crouching;
	
	private string _crouchAction;
	private Coroutine _currentCoroutine;

	[SerializeField]
	public GameObject _head;

	public float _lateralSpeed = 1.0f;
	public float _longitudinalSpeed = 1.5f;
	[Range(0.0f, 1.0f)]
	public float _backwardsSpeedRatio = 0.5f;

	public Vector2 _rateOfAcc = new Vector2(0.25f, 0.25f);
	public Vector2 _rateOfDeacc = new Vector2(0.5f, 0.3f);
	public Vector2 _inputSensivity = new Vector2 (0.25f, 0.25f);

	[Range(0.01f, 2.0f)]
	public float _stairSpeedMultiplier = 0.6f;

	/// <summary>
	/// Here x is lateral and y is forward speed in local axes. It only changes while grounded, so
	/// it carries over unchanged through the air.
	/// </summary>
	private Vector2 _playerVelocity = Vector2.zero;
	
	private Vector3 _playerMove = Vector3.zero;

	public float _gravity = 20.0f;
	public float _sprintMultiplier = 1.5f;

	private bool _playerControlEnabled = true;

	public float _crouchAnimSpeed = 0.4f;
	public float _crouchMultiplier = 0.5f;

	[Range (0.0f, 2.0f)]
	public float _crouchHeightPercentage = 0.5f;

	public bool _disableCrouchWhilstSprinting = true;

	private MQFootsteps _footsteps;
	public AudioMixerGroup _footstepGroup;

	public bool _enableHeadBob = true;
	public float _bobHeight = 0.02f;
	public float _bobSpeed = 4.0f;
	public bool _enableIdleHeadBob = false;
	/// <summary>
	/// Set from outside; while it is true, both speed clamps below are scaled by
	/// _stairSpeedMultiplier.
	/// </summary>
	public bool isOnStairs { get; set; }

	private float _headYStart;
	private float _bobAng = 0.0f;
	private float _bobY = 0.0f;

	private bool _footstepAlreadySounded = false;

	private bool _playerIdle = false;

	private bool _started = false;

	void Awake()
	{
		_instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		// The CharacterController lives on the parent, and this transform's yaw decides the move
		// direction.
		_controller = transform.parent.GetComponent<CharacterController> ();

		if(_head == null)
		{
			Debug.LogError("head missing from " + name);
		}

		_footsteps = GetComponent<MQFootsteps> ();

		if(_sprintAction != null)
		{
			TTInputManager.RegisterPersistant(_sprintAction, OnSprintPressed, TTInputManager.State.Pressed);
			TTInputManager.RegisterPersistant(_sprintAction, OnSprintReleased, TTInputManager.State.Released);
		}

		if(_crouchAction != null)
		{
			TTInputManager.RegisterPersistant(_crouchAction, OnCrouchPressed, TTInputManager.State.Pressed);
			TTInputManager.RegisterPersistant(_crouchAction, OnCrouchReleased, TTInputManager.State.Released);
		}

		// This is the standing head height. Stand returns to it, Crouch lowers by a fraction of
		// it, and bob oscillates around it.
		_headYStart = _head.transform.localPosition.y;

		_started = true;
	}

	void Update ()
	{
		if (!playerControlEnabled)
			return;

		if (_controller.isGrounded) 
		{
			Vector3 localInput = _inputAction.Value;

			if(Mathf.Abs(localInput.x) < _inputSensivity.x)
				localInput.x = 0;

			if(Mathf.Abs(localInput.y) < _inputSensivity.y)
				localInput.y = 0;

			if(!TTApproximately.Approximately(localInput.x, 0.0f, 0.01f))
			{
				float mod = 1.0f;

				// Pushing against current motion triples acceleration. With a rate of 0.25, input
				// 1 and velocity -0.5, velocity becomes 0.25 in one frame instead of -0.25.
				if((localInput.x > 0.0f && _playerVelocity.x < 0.0f) || (localInput.x < 0.0f && _playerVelocity.x > 0.0f))
				{
					mod = 3.0f;
				}

				_playerVelocity.x += _rateOfAcc.x * localInput.x * mod;
			}
			else
			{
				// With no input, velocity steps toward zero by the deceleration rate and snaps to
				// zero once within one step. For example, 0.7 with a rate of 0.5 goes to 0.2, then
				// to 0.
				if(TTApproximately.Approximately(_playerVelocity.x, 0.0f, _rateOfDeacc.x))
				{
					_playerVelocity.x = 0;
				}
				else
				{
					_playerVelocity.x = _playerVelocity.x > 0.0f ? _playerVelocity.x - _rateOfDeacc.x : _playerVelocity.x + _rateOfDeacc.x;
				}
			}

			
			if(!TTApproximately.Approximately(localInput.y, 0.0f, 0.01f))
			{
				float mod = 1.0f;
				
				if((localInput.y > 0.0f && _playerVelocity.y < 0.0f) || (localInput.y < 0.0f && _playerVelocity.y > 0.0f))
				{
					mod = 3.0f;
				}

				_playerVelocity.y += _rateOfAcc.y * localInput.y * mod;
			}
			else
			{
				if(TTApproximately.Approximately(_playerVelocity.y, 0.0f, _rateOfDeacc.y))
				{
					_playerVelocity.y = 0;
				}
				else
				{
					_playerVelocity.y = _playerVelocity.y > 0.0f ? _playerVelocity.y - _rateOfDeacc.y : _playerVelocity.y + _rateOfDeacc.y;
				}
			}


			float latSpeed = _lateralSpeed;
			float longSpeed = _longitudinalSpeed;

			if(isOnStairs)
			{
				latSpeed *= _stairSpeedMultiplier;
				longSpeed *= _stairSpeedMultiplier;
			}

			_playerVelocity.x = Mathf.Clamp(_playerVelocity.x, -latSpeed, latSpeed);
			// Backward speed is capped lower. With a longitudinal speed of 1.5 and a ratio of 0.5,
			// y stays in [-0.75, 1.5]; on stairs with a multiplier of 0.6 it stays in [-0.45,
			// 0.9].
			_playerVelocity.y = Mathf.Clamp(_playerVelocity.y, -longSpeed * _backwardsSpeedRatio, longSpeed);
		} 

		// Rebuilt every frame, so the gravity subtracted below acts as a constant downward speed
		// and does not accumulate.
		_playerMove = _playerVelocity.x * transform.right + _playerVelocity.y * transform.forward;

		_playerIdle = false;

		// A normalized vector has length one or zero, so this is true only when velocity is zero
		// or too small to normalize.
		if(_playerVelocity.normalized.magnitude < 0.01)
		{
			_playerIdle = true;
			_footsteps.StopFootsteps();
		}
		else
		{
			_footsteps.StartFootsteps();
		}

		_playerMove.y -= _gravity;

		if(_enableHeadBob || _enableIdleHeadBob)
		{
			// Skipping bob while crouching, or while the head is away from standing height, keeps
			// it from fighting the Crouch and Stand coroutines.
			if(!_crouching && Mathf.Abs(_headYStart - _head.transform.localPosition.y) <=  _bobHeight + 0.01f)
			{
				if(!_playerIdle && _enableHeadBob)
				{
					// Only horizontal movement drives the bob rate, so the gravity term is
					// excluded.
					Vector2 playerVelocity = new Vector2(_playerMove.x, _playerMove.z);
					
					_bobAng += Mathf.Abs((playerVelocity.magnitude * _bobSpeed) * Time.deltaTime);
					
					_bobY = Mathf.Sin(_bobAng) * _bobHeight;
				}
				else if(_playerIdle && _enableIdleHeadBob)
				{
					_bobAng += Mathf.Abs((_bobSpeed * 0.35f) * Time.deltaTime);
					
					_bobY = Mathf.Sin(_bobAng) * _bobHeight * 0.5f;
				}
				
				_head.transform.localPosition = new Vector3(0.0f, _headYStart + _bobY, 0.0f);
			}
		}

		if (_crouchMode == CrouchMode.Disabled) 
			_crouching = false;

		// Sprint takes precedence over crouch. The chosen multiplier scales the whole move,
		// including gravity.
		float mult = _sprinting ? _sprintMultiplier : _crouching ? _crouchMultiplier : 1.0f;

		Vector3 motion = (_playerMove * Time.deltaTime) * mult;
		_controller.Move(motion);

		// Turns this transform to the head's world yaw, so the right and forward vectors used next
		// frame follow the look direction.
		transform.RotateAround(transform.position, Vector3.up, _head.transform.rotation.eulerAngles.y - transform.eulerAngles.y);
	}
	
	/// <summary>
	/// In toggle mode, a second press un-crouches by calling OnCrouchReleased(null). While
	/// sprinting, only the flag is set.
	/// </summary>
	private bool OnCrouchPressed(TTInputManager.Action action)
	{
		if(_crouchMode == CrouchMode.Disabled)
		{
			return true;
		}
		
		if(_crouching && _crouchMode == CrouchMode.Toggle)
		{
			OnCrouchReleased(null);
			return true;
		}
		
		_crouching = true;
		
		if(_sprinting)
		{
			return true;
		}
		
		// The returned coroutine is stored so the next transition can pass it to
		// StartCoroutineAfterNext.
		_currentCoroutine = TTExtensions.StartCoroutineAfterNext(this, Crouch(), _currentCoroutine, InterruptCoroutine.Yes);
		
		return true;
	}
	
	private bool OnCrouchReleased(TTInputManager.Action action)
	{
		if(_crouchMode == CrouchMode.Disabled)
		{
			return true;
		}
		// Toggle mode ignores any non-null action; only the null from OnCrouchPressed gets
		// through.
		if(_crouchMode == CrouchMode.Toggle && action != null)
		{
			return true;
		}
		
		_crouching = false;
		if(_sprinting)
		{
			return true;
		}
		
		_currentCoroutine = TTExtensions.StartCoroutineAfterNext(this, Stand(), _currentCoroutine, InterruptCoroutine.Yes);
		
		return true;
	}
	
	private bool OnSprintPressed(TTInputManager.Action action)
	{
		// Standing here leaves _crouching true, so releasing sprint can lower the head again.
		// isCrouching reports false in the meantime.
		_sprinting = true;
		
		if(_crouching && _disableCrouchWhilstSprinting)
		{
			_currentCoroutine = TTExtensions.StartCoroutineAfterNext(this, Stand(), _currentCoroutine, InterruptCoroutine.Yes);
		}
		
		return true;
	}
	
	private bool OnSprintReleased(TTInputManager.Action action)
	{
		if(_crouching && _disableCrouchWhilstSprinting)
		{
			_currentCoroutine = TTExtensions.StartCoroutineAfterNext(this, Crouch(), _currentCoroutine, InterruptCoroutine.Yes);
		}
		
		_sprinting = false;
		
		return true;
	}
	
	private IEnumerator Crouch()
	{
		float time = 0.0f;
		
		// Starting from the current position lets an interrupted transition continue without a
		// jump.
		Vector3 startingHeadPos = _head.transform.localPosition;
		
		Vector3 targetHeadPos = _head.transform.localPosition;
		targetHeadPos.y -= _headYStart * _crouchHeightPercentage; // Note, cannot based Y pos of headStartY as this would 
		                                                          // move us under the map in instances where player drops
		                                                          // below 50% of their starting height

		while(time < 1.0f)
		{
			// Progress is normalised: with _crouchAnimSpeed at 0.4, the move lasts 0.4 s, about 24
			// frames at 60 fps.
			time += Time.deltaTime / _crouchAnimSpeed;

			_head.transform.localPosition = Vector3.Lerp(startingHeadPos, targetHeadPos, TTEasing.EaseInOut(time, TTEasing.Type.Sine));

			yield return MQGameManager.MaintainCoroutines();
		}
		
		// time can pass 1 on the last step, so the exact target is set after the loop.
		_head.transform.localPosition = targetHeadPos;
	}
	
	private IEnumerator Stand()
	{
		float time = 0.0f;
		
		Vector3 startingHeadPos = _head.transform.localPosition;
		
		Vector3 targetHeadPos = _head.transform.localPosition;
		// Only y returns to standing height; x and z keep their current values.
		targetHeadPos.y = _headYStart;
		
		while(time < 1.0f)
		{
			time += Time.deltaTime / _crouchAnimSpeed;
			
			_head.transform.localPosition = Vector3.Lerp(startingHeadPos, targetHeadPos, TTEasing.EaseInOut(time, TTEasing.Type.Sine));
			
			yield return MQGameManager.MaintainCoroutines();
		}
		
		_head.transform.localPosition = targetHeadPos;
	}

	public string sprintAction
	{ 
		get 
		{ 
			return _sprintAction; 
		} 

		set 
		{ 
			// Old callbacks are removed before the name switches. Before Start, Start registers
			// from the stored name instead.
			if(_started && _sprintAction != null)
			{
				TTInputManager.Remove(_sprintAction, OnSprintPressed);
				TTInputManager.Remove(_sprintAction, OnSprintReleased);
			}
			
			_sprintAction = value;
			
			if(_started && _sprintAction != null)
			{
				TTInputManager.RegisterPersistant(_sprintAction, OnSprintPressed, TTInputManager.State.Pressed);
				TTInputManager.RegisterPersistant(_sprintAction, OnSprintReleased, TTInputManager.State.Released);
			}
		}
	}
	
	public bool isSprinting     
	{ 
		get { return _sprinting; } 
	}

	public bool isCrouching     
	{ 
		get { return _crouching && !_sprinting; } 
	}
	
	public string crouchAction
	{ 
		get 
		{ 
			return _crouchAction; 
		} 
		
		set 
		{ 
			if(_started && _crouchAction != null)
			{
				TTInputManager.Remove(_crouchAction, OnCrouchPressed);
				TTInputManager.Remove(_crouchAction, OnCrouchReleased);
			}
			
			_crouchAction = value;
			
			if(_started && _crouchAction != null)
			{
				TTInputManager.RegisterPersistant(_crouchAction, OnCrouchPressed, TTInputManager.State.Pressed);
				TTInputManager.RegisterPersistant(_crouchAction, OnCrouchReleased, TTInputManager.State.Released);
			}
		}
	}
	
	public bool playerControlEnabled     
	{ 
		get { return _playerControlEnabled; } 
	}

	public float bobY
	{
		get { return _bobY; }
	}

	public InControl.PlayerTwoAxisAction inputAction 
	{ 
		get 
		{
			return _inputAction;
		}

		set 
		{
			_inputAction = value;
		} 
	}
	
	public static TTMoveScript instance     
	{ 
		get { return _instance; } 
	}

	/// <summary>
	/// Disabling zeroes velocity so movement restarts from rest. Update returns early meanwhile, so
	/// no gravity or Move is applied.
	/// </summary>
	public void EnablePlayerControl(bool enabled)
	{
		_playerControlEnabled = enabled;

		if (!enabled)
		{
			_playerMove = Vector3.zero;
			_playerVelocity = Vector3.zero;
		}
	}
}
