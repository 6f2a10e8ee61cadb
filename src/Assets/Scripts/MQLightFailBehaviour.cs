/*
 * Plays a light-fixture failure when its state machine enters Triggering. BlowLights picks one of
 * three coroutines from _failType, and _coroutineRunning keeps a second failure from starting
 * until the current one ends. A blow-out brightens every light to _blowOutBrightness, spawns
 * sparks, plays a pop, switches the lights off and moves to Disabled. A sputter dims the lights to
 * half, flickers them, then either chains into the blow-out or ramps back and returns to Active.
 * Active_EnterState restores the per-light enabled flags captured in OnStart and on each trigger.
 */
using UnityEngine;
using System.Collections;

[TTStateMachineLiveEditor(false)]
public class MQLightFailBehaviour : TTStateMachineBehaviour<LightFailState>
{
  public enum FailType
  {
    BlowOut,
    SputterAndReturn,
    SputterAndDie
  }

  [FMODUnity.EventRef]
  private const string _audioEventBlow = "event:/SFX/Bulb Pop";

  public MQLight _light;
  public FailType _failType;
  public GameObject _sparks;
  public float _blowOutSpeed = 0.1f;
  public float _flickerRampSpeed = 0.3f;
  public float _flickerDuration = 1.0f;
  public float _blowOutBrightness = 5f;
  private FMOD.Studio.EventInstance _audioInstanceBlow;
  private bool _coroutineRunning = false;
  /// <summary>
  /// Holds either the MQLight's sources or every Light under this object, and is not null after
  /// OnStart.
  /// </summary>
  private Light[] _lights;
  private bool[] _lightsEnabled;

  protected override void OnStart()
  {
    base.OnStart();

    if (_light != null)
    {
      _lights = _light._lightSources;
    }
    else
    {
      _lights = GetComponentsInChildren<Light>();
    }

    // Replacing null with an empty array lets every later loop run zero times instead of failing.
    if (_lights == null)
    {
      Debug.LogWarning("No lights found. MQLightFailBehaviour will do nothing.", gameObject);
      _lights = new Light[0];
    }

    _lightsEnabled = new bool[_lights.Length];
    for (int idx = 0; idx < _lightsEnabled.Length; ++idx)
    {
      _lightsEnabled[idx] = _lights[idx].enabled;
    }

    activeState = LightFailState.Active;
  }

  private void OnDestroy()
  {
    if (_audioInstanceBlow != null)
    {
      _audioInstanceBlow.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
      _audioInstanceBlow.release();
    }
  }

  public void BlowLights()
  {
    // A call made while a sequence is running is ignored. The flag is cleared only at the end of
    // the coroutine, or at once for a _failType value outside the three cases.
    if (!_coroutineRunning)
    {
      _coroutineRunning = true;
      switch (_failType)
      {
        case FailType.BlowOut:
          StartCoroutine(InitBlowOut());
          break;
        case FailType.SputterAndReturn:
          StartCoroutine(InitSputter(false));
          break;
        case FailType.SputterAndDie:
          StartCoroutine(InitSputter(true));
          break;
        default:
          _coroutineRunning = false;
          break;
      }
    }
  }

  public void Triggering_EnterState()
  {
    // Coming from Spare skips the effect and goes straight to Disabled. Otherwise the current
    // enabled flags are snapshotted first, so a later return to Active restores them.
    if (lastActiveState != LightFailState.Spare)
    {
      for (int idx = 0; idx < _lights.Length; ++idx)
      {
        _lightsEnabled[idx] = _lights[idx].enabled;
      }
      BlowLights();
    }
    else
    {
      activeState = LightFailState.Disabled;
    }
  }

  public void Disabled_EnterState()
  {
    if (_light != null)
      _light.activeState = LightState.Off;
  }

  public void Active_EnterState()
  {
    if (_light != null)
      _light.activeState = LightState.On;

    if (_lights.Length <= 0)
    {
      return;
    }

    for (int idx = 0; idx < _lights.Length; ++idx)
    {
      _lights[idx].enabled = _lightsEnabled[idx];
    }
  }

  private IEnumerator InitBlowOut()
  {
    _audioInstanceBlow = FMODUnity.RuntimeManager.CreateInstance(_audioEventBlow);
    FMOD.ATTRIBUTES_3D attrib = FMODUnity.RuntimeUtils.To3DAttributes(gameObject);
    _audioInstanceBlow.set3DAttributes(attrib);

    // Starting intensities are read here, so when this runs after a sputter the ramp begins from
    // the last flickered value.
    float[] intensities = new float[_lights.Length];
    for (int idx = 0; idx < _lights.Length; ++idx)
    {
      intensities[idx] = _lights[idx].intensity;
    }

    float time = 0f;
    float targetIntensity = _blowOutBrightness;
    GameObject sparks = null;

    while (time < 1f)
    {
      // time is a 0..1 fraction. With _blowOutSpeed 0.1 it grows by deltaTime × 10, so at 60 fps
      // the ramp takes about six frames, roughly 0.1 s.
      time += (Time.deltaTime * (1f / _blowOutSpeed));
      for (int idx = 0; idx < _lights.Length; ++idx)
      {
        _lights[idx].intensity = Mathf.Lerp(intensities[idx], targetIntensity, time);
      }
      yield return MQGameManager.MaintainCoroutines();
    }

    if (_sparks)
    {
      sparks = GameObject.Instantiate(_sparks, gameObject.transform.position, _sparks.transform.rotation);
    }

    _audioInstanceBlow.start();
    _audioInstanceBlow.release();

    for (int idx = 0; idx < _lights.Length; ++idx)
    {
      _lights[idx].enabled = false;
    }

    if (_light != null)
      _light.activeState = LightState.Off;

    if (sparks)
    {
      ParticleSystem particles = sparks.GetComponent<ParticleSystem>();
      // Waits for the spark emission plus particle lifetime before removing the spawned object.
      // Disabled is set only after this wait.
      yield return new WaitForSeconds(particles.startLifetime + particles.duration);

      Destroy(sparks);
    }
    activeState = LightFailState.Disabled;
    _coroutineRunning = false;
  }

  private IEnumerator InitSputter(bool andDie)
  {
    float[] intensities = new float[_lights.Length];
    float[] targetIntensities = new float[_lights.Length];
    for (int idx = 0; idx < _lights.Length; ++idx)
    {
      intensities[idx] = _lights[idx].intensity;
      // Each light dims to half of its own intensity; for example, 2 ramps to 1 over
      // _flickerRampSpeed seconds.
      targetIntensities[idx] = _lights[idx].intensity / 2.0f;
    }

    float time = 0f;
    while (time < 1f)
    {
      time += (Time.deltaTime * (1f / _flickerRampSpeed));
      for (int idx = 0; idx < _lights.Length; ++idx)
      {
        _lights[idx].intensity = Mathf.Lerp(intensities[idx], targetIntensities[idx], time);
      }
      yield return MQGameManager.MaintainCoroutines();
    }

    time = 0f;
    while (time < _flickerDuration)
    {
      time += Time.deltaTime;

      // One random factor per frame is shared by all lights, so they flicker together between 10%
      // and 100% of the halved value (0.1 to 1 in the example above) for _flickerDuration seconds.
      float flickerRange = Random.Range(0.1f, 1f);
      for (int idx = 0; idx < _lights.Length; ++idx)
      {
        _lights[idx].intensity = flickerRange * targetIntensities[idx];
      }
      yield return MQGameManager.MaintainCoroutines();
    }

    if (andDie)
    {
      yield return StartCoroutine(InitBlowOut());
    }
    else
    {
      time = 0f;
      while (time < 1f)
      {
        time += (Time.deltaTime * (1f / _flickerRampSpeed));
        for (int idx = 0; idx < _lights.Length; ++idx)
        {
          // Ramps from the halved values back to the intensities recorded before the sputter, then
          // returns to Active.
          _lights[idx].intensity = Mathf.Lerp(targetIntensities[idx], intensities[idx], time);
        }
        yield return MQGameManager.MaintainCoroutines();
      }
      activeState = LightFailState.Active;
    }

    _coroutineRunning = false;
  }
}
