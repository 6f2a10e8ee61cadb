/*
 * Turns Lucy's head toward the player's eyes when three things hold: she has line of sight, the
 * player's non-trigger collider is inside her trigger, and, if mustBeInView, the player is within
 * effectAngle of her starting horizontal facing. All_Update disables her animator and starts
 * LookAt, which slerps over neckRotateSpeed seconds and sets WatchingPlayer. With followWithEyes
 * set, WatchPlayer then keeps facing the player, and ReturnToStartingPosition eases back, clears
 * isLookingAtPlayer and re-enables the animator. _coroutineIsRunning stays true through that
 * chain, so All_Update starts no other turn.
 */
using UnityEngine;
using System.Collections;

public class MQLucyHeadSpinBehaviour : TTStateMachineBehaviour<MQHeadSpinState>
{
  [FMODUnity.EventRef]
  private const string _audioEventHeadCrack = "event:/SFX/Lucy/Head Spin";

  private MQLucyManager _lucy;

  private bool _coroutineIsRunning;

  private GameObject _player, _playerEyes;

  private MQLineOfSight _lucyLineOfSight;

  private Quaternion _defaultRotation;
  private Vector3 _defaultForward;

  private bool _playerInProximity;
  private bool _playerInViewRange;
  private bool _canSeePlayer;

  private FMOD.Studio.EventInstance _audioInstanceHeadCrack;

  protected override void OnStart()
  {
    _lucy = MQLucyManager.instance;
    _player = MQPlayer.instance.gameObject;
    _playerEyes = _player.FindChildWithName("Eyes");

    _lucyLineOfSight = GetComponent<MQLineOfSight>();
    if (!_lucyLineOfSight)
    {
      _lucyLineOfSight = gameObject.AddComponent<MQLineOfSight>();
    }

    _defaultRotation = transform.localRotation;
    _defaultForward = transform.forward;
    // Flattened to the horizontal plane once, so the view-angle test compares headings only and
    // ignores later head rotation.
    _defaultForward.y = 0f;
    _defaultForward.Normalize();

    base.OnStart();
  }

  private void OnDestroy()
  {
    if (_audioInstanceHeadCrack != null)
    {
      _audioInstanceHeadCrack.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
      _audioInstanceHeadCrack.release();
    }
  }

  private void All_OnTriggerEnter(Collider obj)
  {
    if (obj.CompareTag("Player") && !obj.isTrigger)
    {
      _playerInProximity = true;
    }
  }

  /// <summary>
  /// Catches a player already inside the trigger when no enter event was seen. It is skipped once
  /// the flag is set or while Lucy is Gone.
  /// </summary>
  private void All_OnTriggerStay(Collider obj)
  {
    if (_playerInProximity || MQLucyManager.instance.activeState == MQLucyState.Gone)
    {
      return;
    }

    if (obj.CompareTag("Player") && !obj.isTrigger)
    {
      _playerInProximity = true;
    }
  }

  private void All_OnTriggerExit(Collider obj)
  {
    if (obj.CompareTag("Player") && !obj.isTrigger)
    {
      _playerInProximity = false;
    }
  }

  private void All_Update()
  {
    if (!_lucy)
    {
      _lucy = MQLucyManager.instance;
    }

    // Both flags are recomputed every frame, which lets WatchPlayer's loop end once the player
    // leaves view range.
    _canSeePlayer = false;
    _playerInViewRange = false;

    // While Lucy is Gone or inactive, the head state is forced to Default and nothing else runs.
    if ((_lucy.activeState == MQLucyState.Gone) || !_lucy.gameObject.activeSelf || !_lucy.isActiveAndEnabled)
    {
      activeState = MQHeadSpinState.Default;
      return;
    }

    if (_lucyLineOfSight && _lucyLineOfSight.CanSee(_player))
    {
      _canSeePlayer = true;

      if (_lucy.mustBeInView)
      {
        Vector3 playerDirection = _player.transform.position - transform.position;
        playerDirection.y = 0f;
        playerDirection.Normalize();

        // Both vectors are unit-length and horizontal, so this is the heading difference from 0 to
        // 180 degrees. For example, with effectAngle 45, a player 30° off her starting facing is
        // in range and one at 60° is not.
        float angle = Mathf.Acos(Vector3.Dot(playerDirection, _defaultForward)) * Mathf.Rad2Deg;

        _playerInViewRange = Mathf.Abs(angle) < _lucy.effectAngle;
      }
    }

    if (_canSeePlayer)
    {
      if ((_lucy.mustBeInView ? _playerInViewRange : true) && _playerInProximity)
      {
        if (!_coroutineIsRunning && activeState != MQHeadSpinState.WatchingPlayer)
        {
          _lucy.setAnimatorEnabled(false);
          _audioInstanceHeadCrack = FMODUnity.RuntimeManager.CreateInstance(_audioEventHeadCrack);
          FMOD.ATTRIBUTES_3D attrib = FMODUnity.RuntimeUtils.To3DAttributes(gameObject);
          _audioInstanceHeadCrack.set3DAttributes(attrib);
          StartCoroutine(LookAt(_playerEyes, _lucy.neckRotateSpeed));
        }
      }
    }
  }

  private IEnumerator LookAt(GameObject target, float speed)
  {
    if (_audioInstanceHeadCrack != null)
    {
      if (_lucy.useCrackAudio)
      {
        _audioInstanceHeadCrack.start();
      }
      _audioInstanceHeadCrack.release();
    }

    float time = 0f;
    _coroutineIsRunning = true;
    Quaternion startRotation = transform.rotation;

    while (time < 1f)
    {
      time += (1f / speed) * Time.deltaTime;

      // The look target is recomputed each frame, so a moving player is still tracked while the
      // eased turn runs.
      transform.rotation = Quaternion.Slerp(
        startRotation,
        Quaternion.LookRotation(target.transform.position - transform.position),
        TTEasing.EaseInOut(time, _lucy.easingType)
      );
      yield return MQGameManager.MaintainCoroutines();
    }

    if (activeState != MQHeadSpinState.WatchingPlayer)
    {
      Debug.Log("Setting active state to WatchingPlayer in MQHeadSpinBehaviour.", gameObject);
      activeState = MQHeadSpinState.WatchingPlayer;
    }

    if (_lucy.followWithEyes)
    {
      StartCoroutine(WatchPlayer(target));
    }
    else
    {
      _coroutineIsRunning = false;
    }
  }

  private IEnumerator WatchPlayer(GameObject target)
  {
    if (_lucy.maintainEyeContact)
    {
      // With maintainEyeContact, the head follows for as long as line of sight holds. Otherwise it
      // follows while the player is in the trigger or in view range.
      while (_lucyLineOfSight && _lucyLineOfSight.CanSee(_player))
      {
        transform.rotation = Quaternion.LookRotation(target.transform.position - transform.position);

        yield return MQGameManager.MaintainCoroutines();
      }
    }
    else
    {
      while (_playerInProximity || _playerInViewRange)
      {
        transform.rotation = Quaternion.LookRotation(target.transform.position - transform.position);

        yield return MQGameManager.MaintainCoroutines();
      }
    }

    StartCoroutine(ReturnToStartingPosition(0.5f));
  }

  public IEnumerator ReturnToStartingPosition(float speed)
  {
    float time = 0f;
    _coroutineIsRunning = true;

    Quaternion targetRotation = _defaultRotation;
    Quaternion startRotation = transform.localRotation;

    while (time < 1f)
    {
      // With speed 0.5, time advances by 2 × deltaTime, so the return takes about half a second.
      // It works in local rotation so it ends on _defaultRotation.
      time += (1f / speed) * Time.deltaTime;

      transform.localRotation = Quaternion.Slerp(startRotation, targetRotation, TTEasing.EaseInOut(time, _lucy.easingType));
      yield return MQGameManager.MaintainCoroutines();
    }

    _lucy.isLookingAtPlayer = false;

    _coroutineIsRunning = false;
    activeState = MQHeadSpinState.Default;
    _lucy.setAnimatorEnabled(true);
  }

  public void ResetInstantly()
  {
    if (!_lucy) { return; } //never started (Lucy was never active): nothing to put back
      Debug.Log("Stopping instantly in MQLucyHeadSpinBehaviour.", gameObject);
    StopAllCoroutines();
    _coroutineIsRunning = false;
    // Snaps straight to the recorded local rotation instead of easing. This comes after stopping
    // any running turn, which would otherwise overwrite it.
    transform.localRotation = _defaultRotation;
    _lucy.isLookingAtPlayer = false;
    activeState = MQHeadSpinState.Default;
    _lucy.setAnimatorEnabled(true);
  }
}
