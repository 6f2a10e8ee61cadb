/*
 * Keeps a wall switch and a set of MQLight components in agreement. Entering LightOn or LightOff
 * pushes that state to every non-null light, runs the switch's rotate action and may play a sound.
 * Observers registered on each light call SyncLightSwitchWithMQLights, so a light changed
 * elsewhere flips the switch to match. The FMOD instance is created in OnStart and released in
 * OnDestroy, and PlayAudio needs it to exist. _nextStateIsSilent is set in OnAwake and checked
 * before every PlayAudio call.
 */
using UnityEngine;
using System;

[TTKeepEnabledWhenInvisible]
public class MQLightSwitch : MQUnseenStateBehaviour<LightSwitchState>
{
	MQTransformActionRotate _transformScript;
	public  MQLight[] _lights;
	MQHoverableBehaviour _hover;
	public string _hoverText = "Flick";
	
	[FMODUnity.EventRef]
	string _lightSwitchAudio = "event:/SFX/Player SFX/Hand Foley/Lightswitches";
	FMOD.Studio.EventInstance   _lightSwitchAudioInstance;
	FMOD.Studio.ParameterInstance _lightSwitchAudioState;
	public LightSwitchType _switchType;

    public bool _syncWithMQLights=true;

	protected override void OnAwake()
	{
		_nextStateIsSilent = true;
	}

    protected override void OnStart()
    {
        _transformScript = GetComponent<MQTransformActionRotate>();
		_hover = GetComponent<MQHoverableBehaviour>();
		
		_lightSwitchAudioInstance = FMODUnity.RuntimeManager.CreateInstance( _lightSwitchAudio );

		// The "State" parameter handle is kept so PlayAudio can set it on every flick, while
		// "Light Type" is set once from _switchType.
		_lightSwitchAudioInstance.getParameter ("State", out _lightSwitchAudioState);
		_lightSwitchAudioInstance.setParameterValue ("Light Type", (float)_switchType);
		
		var attr = FMODUnity.RuntimeUtils.To3DAttributes( gameObject );
		
		_lightSwitchAudioInstance.set3DAttributes( attr );

		if ( _hover )
		{
			_hover.UpdateHoverText( _hoverText );
		}

		// Subscribing here means a light changed by other code reaches MQLightDelegate and then
		// the sync below.
		foreach( MQLight light in _lights )
		{
			if (light != null)
				light.RegisterAllObserver( MQLightDelegate, true );
		}

		// Picks the switch's starting state from the lights as they are now, before any flick.
		SyncLightSwitchWithMQLights();

    }

	protected override void OnEnabled()
	{
		foreach( MQLight light in _lights )
		{
			if (light != null)
				light.RegisterAllObserver( MQLightDelegate, true );
		}
	}
	
	/// <summary>
	/// Observers are removed on disable and added again in OnEnabled, so a disabled switch does not
	/// follow its lights.
	/// </summary>
	protected override void OnDisabled()
	{
		foreach( MQLight light in _lights )
		{
			if (light != null)
				light.RemoveAllObserver( MQLightDelegate );
		}
	}
	
	void OnDestroy()
	{
		if( _lightSwitchAudioInstance != null )
		{
			_lightSwitchAudioInstance.release();
            _lightSwitchAudioInstance = null;
		}
		
	}

	void PlayAudio()
	{
		// Stopping first makes a quick second flick restart the clip instead of layering a second
		// copy.
		_lightSwitchAudioInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		// The current switch state, cast to float, chooses which switch sound plays.
		_lightSwitchAudioState.setValue( (float)activeState );
		_lightSwitchAudioInstance.start();
	}

    void LightOff_EnterState()
    {
		if(_lights != null)
		{
	        foreach( MQLight light in _lights)
	        {
				if (light != null)
		            light.activeState = LightState.Off;
	        }
        }
	
        // Off runs the rotate action forward and On runs it in reverse, so the two states animate
        // opposite ways.
        if(_transformScript) _transformScript.StartAction();
		
		//  keep from playing the lightswitch clip when the house is loading      
		if(_nextStateIsSilent == false) PlayAudio();

		// Force the pocketwatch to update as the light has been hidden
		MQPocketObject.UpdateLight();
    }

    void LightOn_EnterState()
    {
    	foreach( MQLight light in _lights )
        {
			if (light != null)
            		light.activeState = LightState.On;
        }
		
        if(_transformScript) _transformScript.StartReverseAction();

		//  keep from playing the lightswitch clip when the house is loading    
		if(_nextStateIsSilent == false) PlayAudio();

		// want the pocketwatch to update as the light has been revealed
		MQPocketObject.UpdateLight();
    }

	#region MQ Observer
	protected void MQLightDelegate( LightState state )
	{
			SyncLightSwitchWithMQLights();
	}
	#endregion

	/// <summary>
	/// Only a unanimous result changes the state. Any light not On counts as off. For example,
	/// lights {On, On} give LightOn, {Off} gives LightOff, and {On, Off} or an empty or all-null
	/// array leave the switch as it is. Nothing happens when _syncWithMQLights is false.
	/// </summary>
	public void SyncLightSwitchWithMQLights()
	{
		// if false bail
		if( _syncWithMQLights == false ) return;

		// need to find out the MQLight array's current state and then set my activestate on initialize
		// get the current state of the lights
		bool foundLightOn = false;
		bool foundLightOff = false;
		
		
		foreach( MQLight light in _lights )
		{
			if (light != null)
			{
		    if( light.activeState == LightState.On ) foundLightOn = true;
			else foundLightOff = true;
			}
		}
		
		if( foundLightOn == true && foundLightOff == false )
		{
			activeState =  LightSwitchState.LightOn;
		}
		
		if( foundLightOn == false && foundLightOff == true )
		{
			activeState = LightSwitchState.LightOff;
		}
	}
}
