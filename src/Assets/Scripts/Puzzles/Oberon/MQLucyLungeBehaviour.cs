/*
 * Runs Lucy's turn-then-lunge sequence through two timers added in Start. TurnToFacePlayer starts
 * the rotation timer. At its limit, BeginRotate queues RotateTowardsPlayer if Lucy is still
 * looking at the player, and that coroutine ends by starting the lunge timer. LungeAtPlayer then
 * moves her at the player's eyes, triggers the blackout and parents her to the eyes. ResetLucy
 * puts back the parent and position saved before the lunge.
 */
using UnityEngine;
using System.Collections;

public class MQLucyLungeBehaviour : MonoBehaviour 
{
	private MQLucyManager _lucy;

	private TTTimer _waitForRotation;
	private TTTimer _waitForLunge;

	private Vector3 _prevPosition;
	private Transform _prevParentObj;

	private Animator _animator;
	private Coroutine _currentCoroutine;

	private void Start()
	{		
		_waitForLunge = gameObject.AddComponent<TTTimer>();
		_waitForLunge.RegisterObserver(TimerState.AtLimit, BeginLunge, true);

		_waitForRotation = gameObject.AddComponent<TTTimer>();
		_waitForRotation.RegisterObserver(TimerState.AtLimit, BeginRotate, true);

		_lucy = MQLucyManager.instance;

		_animator = _lucy.transform.GetComponent<Animator>();

		if(!_animator)
		{
			Debug.LogWarning("No animator found on Lucy MQ.");
			_lucy.useAnimation = false;
		}
		else
		{
			// The animator stays off until a rotation starts with animation in use.
			_animator.enabled = false;
		}
	}

	public void TurnToFacePlayer()
	{
		_waitForRotation.limit = _lucy.timeBeforeBodyRotation;
		_waitForRotation.activeState = TimerState.Incrementing;
	}

	private void BeginRotate(TimerState state)
	{
		if(state != TimerState.AtLimit) { return; }

		if(!_lucy.isLookingAtPlayer)
		{
			_waitForRotation.activeState = TimerState.Reset;
			return;
		}

		if(_animator && _lucy.useAnimation)
		{
			_animator.SetBool("playerTooClose", true);
		}

		_waitForRotation.activeState = TimerState.Reset;

		_currentCoroutine = this.StartCoroutineAfterNext(RotateTowardsPlayer(), _currentCoroutine, InterruptCoroutine.No);
	}

	private void BeginLunge(TimerState state)
	{
		if(state != TimerState.AtLimit) { return; }

		_waitForLunge.activeState = TimerState.Reset;

		_currentCoroutine = this.StartCoroutineAfterNext(LungeAtPlayer(), _currentCoroutine, InterruptCoroutine.No);
	}

	private IEnumerator RotateTowardsPlayer()
	{
		//If not using the animation then we wanna snap the character into position, rather than have them animate freely.
		if(_animator && _lucy.useAnimation)
		{
			_animator.enabled = true;
		}

		float time = 0f;

		float speed = _lucy.bodyRotateSpeed;

		Quaternion startRotation = transform.rotation;

		Quaternion headRotation = _lucy.lucyHead.transform.rotation;

		Vector3 rotation = Vector3.zero;

		Vector3 playerDirection = Vector3.zero;

		while(time < 1)
		{
			// time runs from 0 to 1 over bodyRotateSpeed seconds, so 0.2 gives a 0.2 s turn. The
			// player direction is recomputed each frame to follow a moving player.
			time += (1/speed) * Time.deltaTime;

			playerDirection = _lucy.player.transform.position - transform.position;

			Quaternion result = Quaternion.Slerp(startRotation, Quaternion.LookRotation(playerDirection),
												 TTEasing.EaseInOut(time, _lucy.easingType));

			rotation = result.eulerAngles;

			// Only yaw is kept so the body stays upright. The head's saved world rotation is then
			// reapplied so the body turn does not carry the head.
			rotation.x = rotation.z = 0;

			transform.rotation = Quaternion.Euler(rotation);

			_lucy.lucyHead.transform.rotation = headRotation;

			yield return MQGameManager.MaintainCoroutines();
		}

		_waitForLunge.limit = _lucy.timeBeforeLunge;
		_waitForLunge.activeState = TimerState.Incrementing;
	}

	private IEnumerator LungeAtPlayer()
	{
		_lucy.activeState = MQLucyState.Lunging;

		_prevParentObj = transform.parent;
		_prevPosition = transform.position;

		float time = 0f;

		float speed = _lucy.bodyLungeSpeed;
		Vector3 startPosition = transform.position;
		Vector3 headPosition = _lucy.lucyHead.transform.position;
		// This is the unit vector from head to eyes; subtracting it stops the head one unit short
		// of the player's eyes.
		Vector3 meterBeforePlayer = _lucy.playerEyes.transform.position - headPosition;
		meterBeforePlayer.Normalize();

		Vector3 target = _lucy.playerEyes.transform.position - meterBeforePlayer;

		// Lowers the target by the head's height above the body origin, so that the head, not the
		// origin, ends up at that point.
		target.y -= (headPosition.y - startPosition.y);

		bool playerBlackedOut = false;

		while(time < 1)
		{
			time += (1 / speed) * Time.deltaTime;

			transform.position = Vector3.Lerp(startPosition, target, TTEasing.EaseIn(time , _lucy.easingType));

			// The blackout fires once, when the lunge passes 80% of its time.
			if(time > 0.8f && !playerBlackedOut)
			{
				playerBlackedOut = true;

				_lucy.BlackoutPlayer();
			}

			yield return MQGameManager.MaintainCoroutines();
		}

		transform.position = target;

		// Parenting to the eyes holds her in front of the player's view after the lunge.
		transform.parent = _lucy.playerEyes.transform;

		if(_animator && _lucy.useAnimation)
		{
			_animator.SetBool("playerTooClose", false);
		}
	}

	public void ResetLucy()
	{
		if(!_prevParentObj) { return; } //she has not lunged: nothing to put back
		transform.parent = _prevParentObj;
		transform.position = _prevPosition;

		_lucy.activeState = MQLucyState.Standing;
	}

	public void DisableAnimator()
	{
		if(_animator && _lucy.useAnimation)
		{
			_animator.enabled = false;
		}
	}
}
