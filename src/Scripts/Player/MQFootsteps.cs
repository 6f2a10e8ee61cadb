/*
 * Drives one FMOD footstep event for the object it sits on. Start creates the event instance,
 * looks up its Surface and Reverb parameters and subscribes to zone changes, whose callbacks push
 * each zone's common surface and reverb into those parameters. Update moves the sound to the
 * object's position every frame. Other code starts playback or fades it out, and OnDestroy stops
 * and releases the instance. Start must run before the public methods, since they all use what it
 * creates.
 */
using UnityEngine;

//------------------------------------------------------------------------------
//	___info___
//	Controls the playing of footsteps audio. (FMOD Event)
//	
//	___structure___
//	Basic Unity Script
//	
//------------------------------------------------------------------------------


public class MQFootsteps : MonoBehaviour
{
    /// <summary>
    /// The event instance is built from this path once, in Start, so changing it later does not
    /// affect the running instance.
    /// </summary>
    [FMODUnity.EventRef]
    public string _footstepAudioEvent = "event:/Player SFX/Footsteps";

    private float _speed;

    // Audio variables
    private FMOD.Studio.EventInstance _footstepAudioInstance;
    private FMOD.Studio.ParameterInstance _footstepAudioSurface;
    private FMOD.Studio.ParameterInstance _footstepAudioReverb;
    private FloorSurface _currentSurface = FloorSurface.Carpet;
    private MQZoneManager _zoneInstance;

    public float speed
    {
        get { return _speed; }
        set { _speed = value; }
    }

    public FloorSurface CurrentSurface
    {
        get { return _currentSurface; }
    }

    // Use this for initialization
    private void Start()
    {
        _footstepAudioInstance = FMODUnity.RuntimeManager.CreateInstance(_footstepAudioEvent);
        _footstepAudioInstance.getParameter("Surface", out _footstepAudioSurface);
        _footstepAudioInstance.getParameter("Reverb", out _footstepAudioReverb);

        //register needed observers
        _zoneInstance = MQZoneManager.instance;
        // Registered only after _zoneInstance is cached, because OnZoneChange reads it.
        MQZoneManager.RegisterAllObserver(OnZoneChange);
    }

    private void Update()
    {
        // Update footstep attributes
        FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(gameObject);
        _footstepAudioInstance.set3DAttributes(attributes);
    }

    private void OnDestroy()
    {
        // Release footsteps audio instance
        if (_footstepAudioInstance != null)
        {
            // Stopped at once, then released so FMOD can free it; the field is cleared afterwards.
            _footstepAudioInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            _footstepAudioInstance.release();
            _footstepAudioInstance = null;
        }
    }

    void OnZoneChange(MQZoneManager.Zone zone)
    {
        MQZone currZone = _zoneInstance.GetZoneComponent(zone);

        ChangeSurface(currZone._commonSurface);
        ChangeReverb(currZone._audioReverb);
    }

    public void StartFootsteps()
    {
        // Ensure Footsteps are available for playback
        FMOD.Studio.PLAYBACK_STATE playbackState;
        // Playback state is checked because starting an FMOD event that is already playing
        // restarts it from the beginning.
        _footstepAudioInstance.getPlaybackState(out playbackState);
        // Start Footsteps
        if (playbackState != FMOD.Studio.PLAYBACK_STATE.PLAYING)
        {
            _footstepAudioInstance.start();
        }
    }

    public void StopFootsteps()
    {
        // ALLOWFADEOUT lets the event play its own fade-out instead of cutting the sound off.
        _footstepAudioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void ChangeSurface(FloorSurface surface)
    {
        // The parameter receives the enum's integer value (Silent 0, Carpet 1, Stairs 2, Hardfloor
        // 3), so reordering FloorSurface changes which sound plays.
        _footstepAudioSurface.setValue(((int)surface));
    }


    public void ChangeReverb(float reverb)
    {
        // For example, a zone reverb of 1.4 is sent as 1.0 and -0.2 is sent as 0.
        reverb = Mathf.Clamp(reverb, 0.0f, 1.0f);
        _footstepAudioReverb.setValue(reverb);
    }

    public void SetCustomAudioParam(string param, float paramValue)
    {
        // Sets any event parameter by name, including ones that have no cached ParameterInstance.
        _footstepAudioInstance.setParameterValue(param, paramValue);
    }


    //different possible floor surfaces players can walk on
    public enum FloorSurface
    {
        Silent,
        Carpet,
        Stairs,
        Hardfloor
    }
}
