/*
 * Plays an FMOD heartbeat whose speed follows the BeatFrequency state held by the
 * TTStateMachineBehaviour base. Each state change writes the state's index to the Speed parameter.
 * Leaving Off starts the event and fades Volume from 0 to 1 over _fadeDuration, and entering Off
 * fades it from 1 to 0; SetVolume stops the event when it gets 0 while the state is Off.
 * IncreaseHeartBeat and DecreaseHeartBeat move the state one step, and reverb can be changed
 * through the MQSBTrackable callback.
 */
using UnityEngine;

//------------------------------------------------------------------------------
//	___info___
//	Controls the playing of the adjustable frequency heart beat audio + the adjusting of its intensity/frequency
//	
//------------------------------------------------------------------------------

public class MQHeartBeat : TTStateMachineBehaviour<MQHeartBeat.BeatFrequency>, MQSBTrackableCallback
{
    public enum BeatFrequency
    {
        Off,
        Slow,
        Medium,
        Fast,
        Faster
    }

    /// <summary>
    /// The event path is a constant, so every instance of this component plays the same heartbeat
    /// event.
    /// </summary>
    [FMODUnity.EventRef]
    private const string _audioEventBeat = "event:/SFX/Player SFX/Heartbeat adjustable";
    private FMOD.Studio.EventInstance _audioInstanceBeat;
    private FMOD.Studio.ParameterInstance _audioParamFrequency;
    private FMOD.Studio.ParameterInstance _audioParamReverb;
    private FMOD.Studio.ParameterInstance _audioParamVolume;

    public const float ReverbDefaultValue = 0.42f;
    [MQSBTrackable(true, 0, null)]
    [SerializeField] private float _reverbValue = ReverbDefaultValue;

    //fade in/out of the heart beat
    private Coroutine _volumeLerp;
    [SerializeField] [MQSBTrackable(true, -1, null)] public float _fadeDuration = 8.0f;


    /// <summary>
    /// Only _reverbValue is acted on, and it is sent to FMOD through SetReverb; the value must be a
    /// boxed float, or the cast throws.
    /// </summary>
    void MQSBTrackableCallback.TrackableFieldUpdated(string fieldName, object fieldValue)
    {
        if (fieldName == "_reverbValue")
        {
            float reverb = (float)fieldValue;
            SetReverb(reverb);
        }
    }

    /// <summary>
    /// The instance and parameters are created here and must exist before any state change, because
    /// OnStateChanged and the setters use them.
    /// </summary>
    protected override void OnStart()
    {
        // Create Audio Instance
        _audioInstanceBeat = FMODUnity.RuntimeManager.CreateInstance(_audioEventBeat);

        //get all parameters
        _audioInstanceBeat.getParameter("Speed", out _audioParamFrequency);
        _audioInstanceBeat.getParameter("Reverb", out _audioParamReverb);
        _audioInstanceBeat.getParameter("Volume", out _audioParamVolume);
    }



    private void OnDestroy()
    {
        if (_audioInstanceBeat != null)
        {
            _audioInstanceBeat.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            _audioInstanceBeat.release();
            _audioInstanceBeat = null;
        }
    }


    protected override void OnStateChanged()
    {
        if (activeState != BeatFrequency.Off)
        {
            // Speed takes the enum index, so Medium sends 2. Off is skipped, so the last speed
            // keeps playing while the sound fades out.
            _audioParamFrequency.setValue((float)activeState);
        }

        // When leaving Off, volume is set to 0 before start so the event does not sound at full
        // volume before the fade begins.
        if (lastActiveState == BeatFrequency.Off && activeState != BeatFrequency.Off)
        {
            //start
            SetVolume(0);
            //attach
            FMODUnity.RuntimeManager.AttachInstanceToGameObject(_audioInstanceBeat, transform, null);
            _audioInstanceBeat.start();

            // A fade that is still running is stopped first, so two fades do not both write
            // Volume.
            if (_volumeLerp != null)
                StopCoroutine(_volumeLerp);

            _volumeLerp = StartCoroutine(TTCoroutines.LerpOverTime(SetVolume, 0, 1, _fadeDuration));
        }
        else if (lastActiveState != BeatFrequency.Off && activeState == BeatFrequency.Off)
        {
            //stop
            SetVolume(1);

            if (_volumeLerp != null)
                StopCoroutine(_volumeLerp);

            // When entering Off, the fade runs from 1 down to 0. SetVolume stops the event once it
            // receives 0 and the state is still Off.
            _volumeLerp = StartCoroutine(TTCoroutines.LerpOverTime(SetVolume, 1, 0, _fadeDuration));
        }

        base.OnStateChanged();
    }


    //parameter controllers from FMOD

    public void SetReverb(float reverb)
    {
        // The value is stored as well as sent, so the tracked field matches the reverb in use.
        _reverbValue = reverb;

        _audioParamReverb.setValue(_reverbValue);
    }


    public void SetVolume(float volume)
    {
        _audioParamVolume.setValue(volume);

        //stop playing if volume is 0 and its also in an off state
        if (volume <= 0 && activeState == BeatFrequency.Off)
        {
            // The stop happens only when both conditions hold. If the state was switched back on
            // during the fade-out, the event keeps playing.
            _audioParamFrequency.setValue(0f);
            _audioInstanceBeat.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }


    public void IncreaseHeartBeat()
    {
        // Moves up one level, but only up to 4 (Faster); from Faster the result, 5, is rejected
        // and the state stays.
        int tempValue = (int)activeState + 1;
        BeatFrequency tempState = (BeatFrequency)tempValue;

        if (tempValue <= 4)
            activeState = tempState;
    }


    public void DecreaseHeartBeat()
    {
        // Applies only while the result stays above 0, so Slow (1) cannot step down to Off (0),
        // and Off itself stays Off. Turning the heartbeat off needs activeState to be set
        // directly.
        int tempValue = (int)activeState - 1;
        BeatFrequency tempState = (BeatFrequency)tempValue;

        if (tempValue > 0)
            activeState = tempState;
    }
}
