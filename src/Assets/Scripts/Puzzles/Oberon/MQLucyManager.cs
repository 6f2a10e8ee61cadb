/*
 * Holds Lucy's tuning values and coordinates the behaviours it adds in OnStart: effect, faint
 * timer and lunge on this object, and head spin and line of sight on the head. Head-spin
 * notifications switch the state between Standing and Watching and start the lunge's turn. The
 * faint timer and the player's faint state drive blackout and reset. UpdateEnabledStates enables
 * each behaviour per its switch only while this component is enabled and not Inactive.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Lucy contoller for Costa Mesa. 
/// Lucy will react to the player entering her trigger area by rotating her head to face the player.
/// After a an interval of staring she will keep up such behaviour and rotate her body, then eventually lunge and blackout the player.
/// This enabling different states and behavious are determined in the editor. See the editor for more information about them.
/// </summary>

[TTKeepEnabledWhenInvisible]
public class MQLucyManager : TTStateMachineBehaviour<MQLucyState>
{
	private static MQLucyManager _instance;

	public static MQLucyManager instance
	{
		get
		{
			// Logs when read before OnAwake has set the instance, then still returns it.
			if(!_instance)
			{
				Debug.LogError("MQLucyManager not instantiated.");
			}

			return _instance;
		}
	}

	#region Editor Variables
	[SerializeField]
	[Header("General")]
	private TTEasing.Type _easingType = TTEasing.Type.Sine;


	[SerializeField]
	[Header("Effect switches")]
	private bool _enableEffect = false;

	[SerializeField]
	private bool _enableFaint = false;

	[SerializeField]
	private bool _enableHeadSpin = false;

	[SerializeField]
	private bool _enableLunge = false;


	[SerializeField]
	[Range(0, 180)]
	[Header("Visual Effect")]
	private float _effectAngle = 25;

	[SerializeField]
	private float _effectRampSpeed = 0.5f;


	[SerializeField]
	[Header("Head rotation")]
	private float _reactionRadius = 3;

	[SerializeField]
	private bool _mustBeInView = true;

	[SerializeField]
	private float _neckRotateSpeed = 0.2f;

	[SerializeField]
	private bool _followWithEyes = true;

	[SerializeField]
	private bool _maintainEyeContact = false;

	[SerializeField]
	private bool _requireEyeContact = true;


	[SerializeField]
	[Header("Audio")]
	private bool _useStabAudio = false;

	[SerializeField]
	private AudioClip _stabAudio;

	[SerializeField]
	private bool _useCrackAudio = false;


	[SerializeField]
	private GameObject _lucyHead;

	[SerializeField]
	private float _bodyRotateSpeed = 0.2f;
	[SerializeField]
	private float _timeBeforeBodyRotation = 0.2f;

	[SerializeField]
	private float _bodyLungeSpeed = 0.2f;
	[SerializeField]
	private float _timeBeforeLunge = 0.2f;

	[SerializeField]
	[Header("Proximity Lunge")]
	private bool _useAnimation = false;

	[SerializeField]
	[Header("Player Faint")]
	private float _timeLimitBeforeFaint = 10f;
	#endregion

	#region Private Variables
	private GameObject _player;
	private GameObject _playerEyes;

	private bool _isLookingAtPlayer;

	private Animator _animator;

	//Components on this game object.
	private MQLucyEffectBehaviour _effect;
	private MQLucyFaintBehaviour _faint;
	private MQLucyHeadSpinBehaviour _spin;
	private MQLucyLungeBehaviour _lunge;

	//Player faint components
	private MQPlayerFaint _playerFaint;

	private Transform _lucyParentTransform;
	private Vector3 _lucyStartingPosition;
	private Quaternion _lucyStartingRotation;

	//The collider attached to the lucy head object that triggers behaviour.
	private SphereCollider _triggerCollider;
	#endregion

	#region Propertes
	public bool enableEffect
	{
		get
		{
			return _enableEffect;
		}
		set
		{
			_enableEffect = value;
			UpdateEnabledStates();
		}
	}

	public bool enableFaint
	{
		get
		{
			return _enableFaint;
		}
		set
		{
			_enableFaint = value;
			UpdateEnabledStates();
		}
	}

	public bool enableHeadSpin
	{
		get
		{
			return _enableHeadSpin;
		}
		set
		{
			_enableHeadSpin = value;
			UpdateEnabledStates();
		}
	}

	public bool enableLunge
	{
		get
		{
			return _enableLunge;
		}
		set
		{
			_enableLunge = value;
			UpdateEnabledStates();
		}
	}

	public TTEasing.Type easingType
	{
		get
		{
			return _easingType;
		}
	}

	public GameObject lucyHead
	{
		get
		{
			return _lucyHead;
		}
	}

	public float effectAngle
	{
		get
		{
			return _effectAngle;
		}
	}

	public float effectRampSpeed
	{
		get
		{
			return _effectRampSpeed;
		}
	}

	public float reactionRadius
	{
		get
		{
			return _reactionRadius;
		}
		set
		{
			_reactionRadius = value;
			// Divides by the head's world x scale because the collider radius is scaled by the
			// transform, so radius 3 at scale 2 becomes local 1.5. _triggerCollider is assigned
			// only in OnStart.
			_triggerCollider.radius = value / _triggerCollider.transform.lossyScale.x;
		}
	}

	public bool mustBeInView
	{
		get
		{
			return _mustBeInView;
		}
	}

	public float neckRotateSpeed
	{
		get
		{
			return _neckRotateSpeed;
		}
	}

	public bool followWithEyes
	{
		get
		{
			return _followWithEyes;
		}
	}

	public bool maintainEyeContact
	{
		get
		{
			return _maintainEyeContact;
		}
		set
		{
			_maintainEyeContact = value;			
		}
	}

	public bool requireEyeContact
	{
		get
		{
			return _requireEyeContact;
		}
		set
		{
			_requireEyeContact = value;			
		}
	}

	public bool useStabAudio
	{
		get
		{
			return _useStabAudio;
		}
	}

	public AudioClip stabAudio
	{
		get
		{
			return _stabAudio;
		}
	}

	public bool useCrackAudio
	{
		get
		{
			return _useCrackAudio;
		}
	}

	public bool useAnimation
	{
		get
		{
			return _useAnimation;
		}
		set
		{
			_useAnimation = value;
		}
	}

	public float bodyRotateSpeed
	{
		get
		{
			return _bodyRotateSpeed;
		}
	}

	public float timeBeforeBodyRotation
	{
		get
		{
			return _timeBeforeBodyRotation;
		}
	}

	public float bodyLungeSpeed
	{
		get
		{
			return _bodyLungeSpeed;
		}
	}

	public float timeBeforeLunge
	{
		get
		{
			return _timeBeforeLunge;
		}
	}

	public float timeLimitBeforeFaint
	{
		get
		{
			return _timeLimitBeforeFaint;
		}
		set
		{
			_timeLimitBeforeFaint = value;

			// _faint is null before OnStart, which applies the stored limit itself.
			if(_faint)
			{
				_faint.limit = _timeLimitBeforeFaint;
			}
		}
	}

	public GameObject player
	{
		get
		{
			return _player;
		}
	}

	public GameObject playerEyes
	{
		get
		{
			return _playerEyes;
		}
	}

	public bool isLookingAtPlayer
	{
		get
		{
			return _isLookingAtPlayer;
		}
		set
		{
			_isLookingAtPlayer = value;
		}
	}

	public Animator animator
	{
		get
		{
			return _animator;
		}
	}

	public SphereCollider triggerCollider
	{
		get
		{
			return _triggerCollider;
		}
	}

	#endregion

	#region Initializations

	protected override void OnAwake()
	{
		_instance = this;
	}

	protected override void OnStart()
	{
		_player = MQPlayer.instance.gameObject;
		_playerEyes = _player.gameObject.FindChildWithName("Eyes");

		_animator = GetComponent<Animator>();

		_playerFaint = _player.GetComponent<MQPlayerFaint>();
		_playerFaint.RegisterAllObserver(PlayerFaintDelegate, true);

		_effect = gameObject.AddComponent<MQLucyEffectBehaviour>();
		_faint = gameObject.AddComponent<MQLucyFaintBehaviour>();
		_lunge = gameObject.AddComponent<MQLucyLungeBehaviour>();
		// Head spin goes on the head and the other three on this object; UpdateEnabledStates needs
		// all four to exist.
		_spin = _lucyHead.AddComponent<MQLucyHeadSpinBehaviour>();

		_lucyHead.AddComponent<MQLineOfSight>();

		_faint.limit = _timeLimitBeforeFaint;

		_triggerCollider = _lucyHead.GetComponent<SphereCollider>();

		// A trigger sphere is added only when the head has none; an existing collider keeps its
		// own isTrigger setting.
		if(!_triggerCollider)
		{
			_triggerCollider = _lucyHead.AddComponent<SphereCollider>();
			_triggerCollider.isTrigger = true;
		}

		float value = reactionRadius / _triggerCollider.transform.lossyScale.x;

		//Radius (radii?) was being applied to the object's global scale as well as its local scale.
		//This stops that.
		_triggerCollider.radius = value;

		// DelayedInit applies the enabled states after the next physics step.
		StartCoroutine(DelayedInit());

		// World pose restored by ResetLucy.
		_lucyStartingPosition = transform.position;
		_lucyStartingRotation = transform.rotation;

		//If Lucy doesn't have a parent object, create one.
		if(!transform.parent)
		{
			// Gives ResetLucy a parent to return to after the lunge reparents her to the player's
			// eyes.
			transform.parent = new GameObject("Lucy Anchor").transform;
		}

		_lucyParentTransform = transform.parent.transform;

		_faint.RegisterObserver(TimerState.AtLimit, FaintLimitReached, true);
		_spin.RegisterAllObserver(SeenByLucy, true);
	}

	protected override void OnDisabled()
	{
		// Setting Inactive first makes UpdateEnabledStates turn every behaviour off.
		activeState = MQLucyState.Inactive;

		UpdateEnabledStates();

		ResetLucyInstantly();
	}

	protected override void OnEnabled()
	{
		UpdateEnabledStates();
	}

	private void Inactive_EnterState()
	{
		UpdateEnabledStates();
	}

	private void Inactive_ExitState()
	{
		UpdateEnabledStates();
	}

	private void UpdateEnabledStates()
	{
		if(enabled && activeState != MQLucyState.Inactive)
		{
			_effect.enabled = _enableEffect;
			_faint.enabled = _enableFaint;
			_spin.enabled = _enableHeadSpin;
			_lunge.enabled = _enableLunge;
		}
		else
		{

			_effect.enabled = false;
			_faint.enabled = false;
			_spin.enabled = false;
			_lunge.enabled = false;
		}
	}

	private IEnumerator DelayedInit()
	{
		yield return new WaitForFixedUpdate();

		UpdateEnabledStates();
	}

	#endregion

	#region Methods
	public float GetIntensity()
	{
		if(activeState != MQLucyState.Watching && activeState != MQLucyState.Lunging)
		{
			return 0;
		}
		
		if(!_requireEyeContact)
		{
			return 1;
		}

		Vector3 forward = new Vector3(_lucyHead.transform.forward.x, 0, _lucyHead.transform.forward.z);
		Vector3 playerForward = new Vector3(playerEyes.transform.forward.x, 0, playerEyes.transform.forward.z);

		forward.Normalize();
		playerForward.Normalize();

		// Forward vectors are flattened so only horizontal facing counts. Intensity is 1 when Lucy
		// and the player face each other head-on and falls linearly in cosine to 0 at effectAngle
		// off. With 25°, cos ≈ 0.906: a dot of -1 gives (1 − 0.906) / 0.094 = 1.
		float angle = Mathf.Cos(effectAngle * Mathf.Deg2Rad);
		float intensity = -1f * Vector3.Dot(forward, playerForward);
		float output = intensity - angle;
		float clampedOutput = Mathf.Clamp01(output);

		return clampedOutput / (1f -angle);
	}

	public void ResetFaintCounter()
	{
		// Going Inactive also switches every behaviour off.
		_faint.activeState = TimerState.Reset;

		activeState = MQLucyState.Inactive;
	}

	public void FaintLimitReached(TimerState state)
	{
		if(state != TimerState.AtLimit) { return; }

		// Blacks out only if the faint behaviour is still enabled when its timer fires.
		if(_faint && _faint.enabled) 
		{ 
			BlackoutPlayer(); 		
		}
	}

	public void BlackoutPlayer()
	{
		MQPlayerFaint.instance.triggerBlackout();
	}

	/// <summary>
	/// Restores the parent and pose saved in OnStart, then resets the faint timer and goes
	/// Inactive.
	/// </summary>
	public void ResetLucy()
	{
		transform.parent = _lucyParentTransform;
		transform.rotation = _lucyStartingRotation;
		transform.position = _lucyStartingPosition;

		ResetFaintCounter();
	}

	protected void ResetLucyInstantly()
	{
		// Each check covers behaviours not yet added when this runs before OnStart.
		if(_spin) { _spin.ResetInstantly(); }
		if(_faint) { ResetFaintCounter(); }
		if(_lunge) { _lunge.ResetLucy(); }
		if(_effect) { _effect.ResetInstantly(); }
	}

	public void ResetHead()
	{
		//If the head spin behaviour is active then return to the starting position.
		if(_spin.enabled)
		{
			// The coroutine runs on the spin component and uses the body rotate speed.
			_spin.StartCoroutine(_spin.ReturnToStartingPosition(_bodyRotateSpeed));
		}
	}

	private void SeenByLucy(MQHeadSpinState state)
	{
		// Ignored while Inactive or while the player is not conscious.
		if(activeState == MQLucyState.Inactive || 
			_playerFaint.activeState != PlayerFaintState.Conscious) { return; }

		// Counts as looking only when the spin reports WatchingPlayer and this object is active
		// and enabled.
		_isLookingAtPlayer = state == MQHeadSpinState.WatchingPlayer && gameObject.activeSelf && isActiveAndEnabled;

		if(_isLookingAtPlayer)
		{
			activeState = MQLucyState.Watching;

			//Tells the lunge behaviour to start following the player.
			if(_lunge.enabled 
				&& _playerFaint.activeState == PlayerFaintState.Conscious)
			{
				_lunge.TurnToFacePlayer();
			}
		}
		else
		{
			activeState = MQLucyState.Standing;
		}
	}
		
	protected void PlayerFaintDelegate(PlayerFaintState state)
	{
		if(state == PlayerFaintState.Fainted)
		{
			// After a faint, the lunge first restores the pre-lunge parent and position, then
			// ResetLucy returns to the starting pose and Inactive.
			if(_lunge && _enableLunge)
			{
				//Resets Lucy to original position.
				_lunge.ResetLucy();

				ResetLucy();
			}
			
			if(_faint && _enableFaint)
			{
				_faint.activeState = TimerState.Reset;
			}
		}
	}

	public void animationHasEnded()
	{
		// The animator is switched off only while the lunge is enabled and the player is
		// conscious.
		if(_lunge.enabled && _playerFaint.activeState == PlayerFaintState.Conscious)
		{
			_lunge.DisableAnimator();
		}
	}

	public void setAnimatorEnabled(bool enabled)
	{
		if(_animator)
		{
			_animator.enabled = enabled;
		}
	}
	#endregion
}
