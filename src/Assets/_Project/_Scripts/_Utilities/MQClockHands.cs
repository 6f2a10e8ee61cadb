/*
 * Drives a clock's hands from the global game time. The ticking sound plays only in the Past1958
 * period and, optionally, only while the player is in the clock's own zone. Start builds the FMOD
 * instance with clock type and zone reverb, subscribes to period and player-zone changes, and
 * applies the current period. Hand updates subscribe to the global Tick in OnEnable. Visibility
 * and StopTicking both clear enabled, which unsubscribes the hands until the clock is enabled
 * again.
 */
using UnityEngine;
using System;
using FMODAudio = FMODUnity.RuntimeManager;
using DoorSize = MQZoneManager.DoorSize;
public class MQClockHands : MonoBehaviour {
    #region Members
    public MQZoneManager _zoneManager;
    public MQZoneManager.Zone _zone;
    public ClockType _type=ClockType.Mantle;
    public Transform _hourHand;
    public Transform _minuteHand;
    private float _angleHour;
    private float _angleMinute;
    [FMODUnity.EventRef]
    private string _audioEvent = "event:/SFX/Clocks";
    private FMOD.Studio.EventInstance _audioInstance;
    private bool _tickingEnabled;
    public bool _disableTickOutsideOfRoom = true;
    #endregion

    #region MonoBehaviour Overrides
    void Start() {
        _zoneManager = MQZoneManager.instance;
        
        MQZone zone = _zoneManager.GetZoneComponent(_zone);
        _audioInstance = FMODAudio.CreateInstance(_audioEvent);
        _audioInstance.setParameterValue("Type", (float)_type );

        var reverb = zone._audioReverb;
        _audioInstance.setParameterValue("Reverb", reverb);
        var attr = FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject);
        _audioInstance.set3DAttributes(attr);

        // Player-zone tracking is subscribed only when ticking is limited to the room.
        if( _disableTickOutsideOfRoom ) MQZoneManager.RegisterAllObserver( OnPlayerMovedZone );

        zone.RegisterAllObserver( TimeZoneChanged, true );
        TimeZoneChanged((MQZoneManager.TimePeriod)zone.currentState);
    }

    void OnEnable()
    {
        if (_hourHand != null && _minuteHand != null)
        {
            MQGlobalTime.RegisterObserver( MQGlobalTime.GlobalTimeEvent.Tick, UpdateTime );
        }
    }

    void OnDisable()
    {
        if (_hourHand != null && _minuteHand != null)
        {
            MQGlobalTime.RemoveObserver( MQGlobalTime.GlobalTimeEvent.Tick, UpdateTime );
        }
    }
    
    void OnDestroy()
    {
        if( _audioInstance != null )
        {
            _audioInstance.stop( FMOD.Studio.STOP_MODE.IMMEDIATE );
            _audioInstance.release();
            _audioInstance = null;
        }
    }

    #endregion

    #region Unity Messages
    private void OnBecameVisible()
    {
        enabled = true;
    }
    private void OnBecameInvisible()
    {
        enabled = false;
    }
    #endregion

    // FMOD
    public void StartTicking()
    {
        _tickingEnabled = true;
        // When not limited to the room, the clock's own zone is passed in, so the sound always
        // starts.
        OnPlayerMovedZone(_disableTickOutsideOfRoom ? _zoneManager.currentZone : _zone);
        enabled = true;
    }

    public void StopTicking()
    {
        if( _audioInstance != null ) _audioInstance.stop( FMOD.Studio.STOP_MODE.ALLOWFADEOUT );

        _tickingEnabled = false;
        enabled = false;
    }

    #region MQ Observer
    public void UpdateTime( MQGlobalTime.GlobalTimeEvent timeEvent )
    {
        MQTime currentTime = MQGlobalTime.GlobalTime;
        // At 3:15:30, the minute hand is 15.5 × 6 = 93 degrees and the hour hand is (3 + 15.5/60)
        // × 30 ≈ 97.75 degrees. Hours past 12 go beyond 360 degrees, which is the same position.
        float minuteAngRot = (currentTime.Minute + currentTime.Second / 60.0f);
        float hourAngRot = (currentTime.Hour + minuteAngRot / 60.0f);

         _angleMinute = 6 * minuteAngRot; 
         _angleHour = 30 * hourAngRot;

         SetHands(_angleHour, _angleMinute);
        
    }
    #endregion

    public void SetHands(float angleHour, float angleMinute)
    {
        // A clock with either hand unassigned moves nothing.
        if ( _hourHand == null || _minuteHand == null )
            return;
        
        Quaternion to = Quaternion.identity;
        to.eulerAngles = new Vector3(0, 0, angleHour);
        _hourHand.localRotation = to;


        to = Quaternion.identity;
        to.eulerAngles = new Vector3(0, 0, angleMinute);
        _minuteHand.localRotation = to;
    }

    private void OnPlayerMovedZone( MQZoneManager.Zone zone )
    {
        // Zone moves while ticking is off never start the sound.
        if( !_tickingEnabled || _audioInstance == null ) return;

        if( _zone == zone )
        {
            FMOD.Studio.PLAYBACK_STATE state = FMOD.Studio.PLAYBACK_STATE.STOPPED;
            _audioInstance.getPlaybackState(out state);
            
            // The sound starts only if not already playing, so moving within the zone does not
            // restart the loop.
            if( state != FMOD.Studio.PLAYBACK_STATE.PLAYING ) _audioInstance.start();
        }
        else
        {
            _audioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }

    private void TimeZoneChanged( MQZoneManager.TimePeriod period )
    {
        if( period == MQZoneManager.TimePeriod.Past1958 )
        {
            StartTicking();
        }
        else
        {
            StopTicking();
        }
    }
}
