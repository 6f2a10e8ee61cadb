/*
 * Runs a fireplace's particles, light flicker and looping fire sound from an Active/Inactive
 * state. The sound is further limited to the Past1958 period of its zone. OnStart creates the FMOD
 * instance and gives the zone its "Door State" parameter, starting at Large. It then subscribes to
 * period changes and reruns Active entry when starting Active, so flicker, particles and sound
 * begin with the instance created.
 */
using UnityEngine;

[TTKeepEnabledWhenInvisible]
public class MQFireplaceBehaviour : MQUnseenStateBehaviour<FlameState>
{
	[FMODUnity.EventRef]
	const string _audioEvent = "event:/SFX/Ambient FX/Fire Loop";

    public ParticleSystem _fireParticle;
    public ParticleSystem _smokeParticle;
    public float _intensity=1f;

	private FMOD.Studio.EventInstance   _audioInstance;
	private FMOD.Studio.ParameterInstance _audioParamDoor;

    MQLightFlickerBehaviour _flicker;
	public MQZoneManager.Zone _location;
    
    protected override void OnAwake()
    {
		base.OnAwake();
	}

    protected override void OnStart()
	{
		_flicker = GetComponentInChildren<MQLightFlickerBehaviour>();

		_audioInstance = FMODUnity.RuntimeManager.CreateInstance( _audioEvent );
		
		
		// Grab the audio parameters and feed the zones back to the fire so it knows which zone it belongs in
		_audioInstance.getParameter ("Door State", out _audioParamDoor); _audioParamDoor.setValue ((float)MQZoneManager.DoorSize.Large);
	    MQZone zone = MQZoneManager.instance.GetZoneComponent( _location );
		// Handing the parameter to the zone lets the zone change the fire's door-state sound
		// value.
		zone.RegisterAudioParam( _audioParamDoor );

		var attr = FMODUnity.RuntimeUtils.To3DAttributes(this.transform.position);
		_audioInstance.set3DAttributes( attr );
       
	    zone.RegisterAllObserver( OnTimePeriodChanged, true );

	   if(activeState == FlameState.Active) Active_EnterState();
		OnTimePeriodChanged( zone.activeState );
		
		base.OnStart();
	}

	void OnDestroy()
	{
		if( _audioInstance != null )
		{
			_audioInstance.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
			_audioInstance.release ();
			_audioInstance = null;
		}
	}

	#region States
	void Active_EnterState()
	{
        if (_flicker) _flicker.enableFlicker(true);
		OnTimePeriodChanged( MQZoneManager.instance.GetZoneComponent( _location ).activeState );
Debug.Log("Audio Started " + this.gameObject.name);
        _fireParticle.Play();
		_smokeParticle.Play();
	}

    void Active_Update()
    {
        if (_fireParticle && _smokeParticle)
        {
            // Scales with _intensity. For example, 0.5 gives a flame lifetime of 0.385 s and at
            // most 25 smoke particles.
            _fireParticle.startLifetime = 0.77f * _intensity;
            _smokeParticle.maxParticles = (int)(50 * _intensity);
        }
    }

    void Inactive_EnterState()
    {
        if ( _fireParticle && _smokeParticle )
        {
            _fireParticle.Stop();
            _smokeParticle.Stop();
        }
    
        if (_flicker) _flicker.enableFlicker(false);
		
		_audioInstance.stop (FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
	}
	#endregion

	private void OnTimePeriodChanged( MQZoneManager.TimePeriod period )
	{
		// The sound needs both Active and Past1958. A period change while Inactive, or any other
		// period, stops it at once.
		if( period == MQZoneManager.TimePeriod.Past1958 && activeState == FlameState.Active )
		{
			if( _audioInstance != null ) _audioInstance.start()	;
		}
		else
		{
			if( _audioInstance != null )  _audioInstance.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
		}
	}


   
}
