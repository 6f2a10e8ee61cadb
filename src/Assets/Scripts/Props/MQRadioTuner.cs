/*
 * Drives a radio prop: a dial turns with a tuning value in 0..1, and an FMOD sound follows that
 * value. While the player inspects the object, horizontal examine input nudges the value.
 * SetRadioFrequency clamps it, creates or restarts the FMOD instance as needed, and writes the
 * "Tuning" parameter. Update eases the dial toward 359 degrees times the value, and switches the
 * component off once the dial settles and inspection has ended. A switch of the object's zone to
 * ModernDay releases the sound and resets the tuning to zero.
 */
using UnityEngine;

[RequireComponent(typeof(MQInspectableBehaviour))]
public class MQRadioTuner : MonoBehaviour
{
    /// <summary>
    /// The int value of each member is what SetRadioEvent writes to the instance's "Event Param".
    /// </summary>
    public enum RadioEvent
    {
        Off = 0,
        StudyLaugh,
    }

    [FMODUnity.EventRef]
    private const string _audioEventTune = "event:/SFX/Player SFX/Hand Foley/Radio";

    public Transform _dial;

    /// <summary>
    /// Null means no sound exists; only CreateAudio and ReleaseAudio change it, and code that uses
    /// the instance checks or creates it first.
    /// </summary>
    private FMOD.Studio.EventInstance _audioInstanceTune = null;
    private FMOD.Studio.ParameterInstance _audioParamTune;

    private MQInspectableBehaviour _inspector;
    private bool _inspecting = false;

    private float _tuneValue = 0f;
    private float _dialAngle = 0f;
    private float _dialSpeed = 5f;

    private void Awake()
    {
        _inspector = GetComponent<MQInspectableBehaviour>();
        _inspector.RegisterAllObserver(OnInspectChanged);

        MQZoneManager zones = MQZoneManager.instance;
        MQZoneManager.Zone zone = zones.FindZoneForGameObject(gameObject);
        zones.GetZoneComponent(zone).RegisterAllObserver(OnTimeSwitch, true);

        // Starting from the dial's current angle makes the first Updates ease from there instead
        // of snapping.
        _dialAngle = _dial.localEulerAngles.z;
        // SetRadioFrequency also sets enabled, so Update runs until the dial has reached 0.
        SetRadioFrequency(0f);
    }

    private void OnTimeSwitch(MQZoneManager.TimePeriod period)
    {
        if (period == MQZoneManager.TimePeriod.ModernDay)
        {
            ReleaseAudio();
            SetRadioFrequency(0f);
        }
    }

    private void Update()
    {
        if (_inspecting)
        {
            Vector2 delta = MQGameManager.instance.controls.examineInput;
            // Only the x component is used: an input of 500 held for 0.02 s adds 500 × 0.001 ×
            // 0.02 = 0.01 to the tuning.
            delta *= 0.001f;
            delta *= Time.deltaTime;

            _tuneValue = Mathf.Clamp(_tuneValue + delta.x, 0f, 1f);
            SetRadioFrequency(_tuneValue);
        }

        UpdateDial();
    }

    private void OnEnable()
    {
        // Both callers that set enabled update _inspecting or _tuneValue first, so this check
        // already sees the new target and turns the component straight back off when there is
        // nothing to animate.
        if(!_inspecting && !IsDialMoving())
        {
            enabled = false;
        }
    }

    private void OnDisable()
    {
        // While the object stays active and the tuning is 0.1 or more, the sound keeps playing
        // after the dial stops and the component switches off.
        if(!gameObject.activeInHierarchy || _tuneValue < 0.1f)
        {
            ReleaseAudio();
        }
    }

    private void OnDestroy()
    {
        ReleaseAudio();
    }

    #region Audio
    private void CreateAudio()
    {
        if (_audioInstanceTune != null)
        {
            return;
        }

        _audioInstanceTune = FMODUnity.RuntimeManager.CreateInstance(_audioEventTune);
        _audioInstanceTune.getParameter("Tuning", out _audioParamTune);
        _audioParamTune.setValue(_tuneValue);

        FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(gameObject);
        _audioInstanceTune.set3DAttributes(attributes);

        _audioInstanceTune.start();
    }

    private void ReleaseAudio()
    {
        if (_audioInstanceTune != null)
        {
            _audioInstanceTune.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            _audioInstanceTune.release();
            _audioInstanceTune = null;
        }
    }
    #endregion

    private void OnInspectChanged(InspectionState state)
    {
        _inspecting = (state == InspectionState.Inspecting);

        if (_inspecting)
        {
            CreateAudio();

            enabled = true;
        }
    }

    public void SetRadioFrequency(float frequency)
    {
        _tuneValue = Mathf.Clamp(frequency, 0f, 1f);

        enabled = true;

        // Below 0.1 the radio counts as off: no instance is created for it, and an existing one
        // gets a Tuning value of 0.
        if(_audioInstanceTune == null)
        {
            if(_tuneValue < 0.1f)
            {
                return;
            }

            CreateAudio();
        }

        FMOD.Studio.PLAYBACK_STATE state;
        _audioInstanceTune.getPlaybackState(out state);
        // Restarts an instance that exists but is not playing, such as one that was stopped or has
        // finished.
        if (_tuneValue > 0 && state != FMOD.Studio.PLAYBACK_STATE.PLAYING)
        {
            _audioInstanceTune.start();
        }

        // Values under 0.1 are sent as 0.
        _audioParamTune.setValue(_tuneValue < 0.1f ? 0f : frequency);
    }
    
    public void SetRadioEvent(RadioEvent radioEvent)
    {
        CreateAudio();

        // 0.8 is above the 0.1 cutoff, so the instance is kept and the dial's target becomes 0.8 ×
        // 359 ≈ 287 degrees.
        SetRadioFrequency(0.8f);
        _audioInstanceTune.setParameterValue("Event Param", (int)radioEvent);
        _audioInstanceTune.start();
    }

    private void UpdateDial()
    {
        float angle = 359f * _tuneValue;

        // Each frame covers speed × deltaTime of the remaining gap: at 5 and 60 fps that is about
        // 8%, so the dial slows as it nears the target.
        _dialAngle = Mathf.Lerp(_dialAngle, angle, _dialSpeed * Time.deltaTime);
        _dial.localRotation = Quaternion.Euler(0f, 0f, _dialAngle);

        if (!_inspecting && !IsDialMoving())
        {
            enabled = false;
        }
    }

    private bool IsDialMoving()
    {
        float angle = 359f * _tuneValue;
        // The dial counts as still once it is within 0.001 degrees of its target.
        return !(Mathf.Abs(_dialAngle - angle) < 0.001f);
    }
}
