/*
 * Each frame, while Lucy is active and looking at the player, this fades the contrast, blur,
 * tunnel and audio proxies in over effectRampSpeed seconds, then feeds them Lucy's intensity
 * directly. Once she looks away, it fades them out and calls outOfProximity. _isRamping stops a
 * second ramp from starting mid-ramp, and _effectOn records which end the last ramp reached.
 */
using UnityEngine;
using System.Collections;

public class MQLucyEffectBehaviour : MonoBehaviour
{
  private MQLucyManager _lucy;

  private MQProxyBehaviourContrast _contrast;
  private MQProxyBehaviourTunnel _tunnel;
  private MQProxyBehaviourBlur _blur;
  private MQProxyBehaviourAudio _audio;

  private bool _isRamping;
  private bool _effectOn;

  private void Start()
  {
    _lucy = MQLucyManager.instance;
    // Each proxy is added if missing, so later calls always have a component to talk to.
    _contrast = GetComponent<MQProxyBehaviourContrast>();
    if (!_contrast)
    {
      _contrast = gameObject.AddComponent<MQProxyBehaviourContrast>();
    }
    _tunnel = GetComponent<MQProxyBehaviourTunnel>();
    if (!_tunnel)
    {
      _tunnel = gameObject.AddComponent<MQProxyBehaviourTunnel>();
    }
    _blur = GetComponent<MQProxyBehaviourBlur>();
    if (!_blur)
    {
      _blur = gameObject.AddComponent<MQProxyBehaviourBlur>();
    }
    _audio = GetComponent<MQProxyBehaviourAudio>();
    if (!_audio)
    {
      _audio = gameObject.AddComponent<MQProxyBehaviourAudio>();
    }
  }

  protected void Update()
  {
    if (!_lucy.gameObject.activeSelf || !_lucy.isActiveAndEnabled)
    {
      return;
    }

    if (_lucy.isLookingAtPlayer)
    {
      if (!_isRamping)
      {
        // Don't start ramping if we're already on.
        if (!_effectOn)
        {
          StartCoroutine(RampEffect(true, _lucy.effectRampSpeed));
        }
        else
        {
          float intensity = _lucy.GetIntensity();

          _contrast.inProximity(intensity);
          _blur.inProximity(intensity);
          _tunnel.inProximity(intensity);
          _audio.inProximity(intensity);
        }
      }
    }
    else
    {
      // In the disproximity case, only run this if we're not going down already.
      if (!_isRamping && _effectOn)
      {
        StartCoroutine(RampEffect(false, _lucy.effectRampSpeed));
      }
    }
  }

  private IEnumerator RampEffect(bool up, float speed)
  {
    _isRamping = true;

    float intensity = _lucy.GetIntensity();
    // Traced with intensity steady at 0.8: going up, range moves from 0.2 to 0.8 and the applied
    // value from 0.16 to 0.64. Going down, range moves from 0.8 to 0 and the applied value from
    // 0.64 to 0.
    float start = up ? 1f - intensity : intensity;

    float time = 0f;
    float range = start;

    while (time < 1f)
    {
      time += Time.deltaTime * ((1f) / speed);
      intensity = _lucy.GetIntensity();

      range = Mathf.Lerp(start, up ? intensity : 0f, TTEasing.EaseInOut(time, _lucy.easingType));

      _contrast.inProximity(range * intensity);
      _blur.inProximity(range * intensity);
      _tunnel.inProximity(range * intensity);
      _audio.inProximity(range * intensity);

      yield return MQGameManager.MaintainCoroutines();
    }

    if (!up)
    {
      _contrast.outOfProximity();
      _blur.outOfProximity();
      _tunnel.outOfProximity();
      _audio.outOfProximity();
    }

    _isRamping = false;
    // Set only once the ramp completes, so Update keeps waiting while _isRamping is true.
    _effectOn = up;
  }

  public void ResetInstantly()
  {
    if (!_lucy) { return; } //never started: no effects to reset
    // Stopping a running ramp first keeps it from restoring _effectOn or _isRamping after this
    // reset.
    StopAllCoroutines();
    _isRamping = false;
    _effectOn = false;
    _contrast.outOfProximity();
    _blur.outOfProximity();
    _tunnel.outOfProximity();
    _audio.outOfProximity();
  }
}
