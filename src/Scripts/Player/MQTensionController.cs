/*
 * Starts and stops one FMOD tension event placed at this object's position, depending on where
 * MQZoneManager says the player is. If _zoneFloor is anything but Unknown, the sound plays while
 * the current floor matches it; otherwise it plays while the current zone is listed in _zones.
 * Zone callbacks are registered while the component is enabled, and disabling it fades the sound
 * out. OnDestroy stops and releases the instance.
 */
using UnityEngine;


//------------------------------------------------------------------------------
//	___info___
//	Logic for playing specific tension audio per area.
//	
//------------------------------------------------------------------------------
public class MQTensionController : MonoBehaviour
{
    [FMODUnity.EventRef]
    public string _audioEventTension = "event:/";
    private FMOD.Studio.EventInstance _audioInstanceTension;


    //if you want floor changes instead
    public MQZoneManager.ZoneFloor _zoneFloor;


    /// <summary>
    /// Used only when _zoneFloor is Unknown; if the array is empty, zone mode never starts the
    /// sound.
    /// </summary>
    public MQZoneManager.Zone[] _zones = new MQZoneManager.Zone[0];
    private MQZoneManager _zoneManager;



    //--------------Start/End--------

    private void Start()
    {
        // Create Audio Instance
        _audioInstanceTension = FMODUnity.RuntimeManager.CreateInstance(_audioEventTension);

        // Disabling here also runs OnDisable, which unregisters the observer and has a null-safe
        // stop.
        if (_audioInstanceTension == null)
        {
            Debug.LogWarning("Have audio tension object, with no audio!", gameObject);
            enabled = false;
            return;
        }

        // The emitter position is set only once, so moving the object later does not move the
        // sound.
        FMOD.ATTRIBUTES_3D emitterPos = FMODUnity.RuntimeUtils.To3DAttributes(gameObject);
        _audioInstanceTension.set3DAttributes(emitterPos);

        //hook upp the changes in zones observer
        _zoneManager = MQZoneManager.instance;
        // Applies the current zone now, so the sound is correct without waiting for the next zone
        // change.
        OnZoneChanged(_zoneManager.currentZone);
    }

    /// <summary>
    /// On the first enable this runs before Start, while the instance is still null, so the
    /// immediate zone check only happens on later re-enables, by which time _zoneManager is set.
    /// </summary>
    private void OnEnable()
    {
        MQZoneManager.RegisterAllObserver(OnZoneChanged);
        if (_audioInstanceTension != null)
            OnZoneChanged(_zoneManager.currentZone);
    }


    private void OnDisable()
    {
        MQZoneManager.RemoveAllObserver(OnZoneChanged);
        StopAudio();
    }

    private void OnDestroy()
    {
        if (_audioInstanceTension != null)
        {
            _audioInstanceTension.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            _audioInstanceTension.release();
            _audioInstanceTension = null;
        }
    }

    //-----------------Observer------------------

    private void OnZoneChanged(MQZoneManager.Zone zone)
    {
        //check if the tenion is meant to play on a whole floor instead
        //if floor
        if (_zoneFloor != MQZoneManager.ZoneFloor.Unknown)
        {
            // In floor mode the zone argument is ignored and the manager's current floor decides.
            if (_zoneManager.currentFloor == _zoneFloor)
                StartAudio();
            else
                StopAudio();
        }
        else
        {
            //if zone
            for (int i = 0; i < _zones.Length; i++)
            {
                // The first matching zone starts the sound; StopAudio is reached only when none
                // match.
                if (zone == _zones[i])
                {
                    StartAudio();
                    return;
                }
            }
            StopAudio();

        }
    }


    //-----------------------Audio----------------

    private void StartAudio()
    {
        FMOD.Studio.PLAYBACK_STATE playbackState;
        _audioInstanceTension.getPlaybackState(out playbackState);
        // Repeated callbacks while the player stays in matching zones do not restart the playing
        // event.
        if (playbackState != FMOD.Studio.PLAYBACK_STATE.PLAYING)
            _audioInstanceTension.start();
    }


    private void StopAudio()
    {
        // Null-checked because OnDisable can run before Start has created the instance.
        if (_audioInstanceTension != null)
            _audioInstanceTension.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
}
