/*
 * Opens and closes a drawer or cupboard through a sibling MQTransformAction and keeps hover text
 * and an FMOD sound in step. Opening is refused when a sibling MQStateLocked reports locked. In
 * that case the locked sound plays and the state snaps back to Closed. No audio instance is
 * created when _objectType is Nothing, and PlayAudio's null check keeps that case silent.
 */
using UnityEngine;
using System;

public class MQStateOpenClosed : MQUnseenStateBehaviour<OpenClosedState>
{
    MQTransformAction _transformScript;
	MQStateLocked _stateLocked;
	MQHoverableBehaviour _hover;
	bool _firstTime=true;

	[FMODUnity.EventRef]
	const string _audioEvent = "event:/SFX/Player SFX/Hand Foley/Draws and Cupboards";

	FMOD.Studio.EventInstance   _audioInstance;
	FMOD.Studio.ParameterInstance _audioParamState;
	
	public OpenClosedStateType _objectType=OpenClosedStateType.SmallDraw;

    protected override void OnStart()
    {
        _transformScript = GetComponent<MQTransformAction>();
		_stateLocked = GetComponent<MQStateLocked>();
		_hover = GetComponent<MQHoverableBehaviour>();

		if ( _hover )
		{
			// The hover text names the action a click would perform, or "Locked" when the lock
			// asks for its text to be shown.
			string text = (activeState == OpenClosedState.Open ? "Close" : "Open");

			if ( _stateLocked != null && _stateLocked._UpdateLockedText == true && _stateLocked.CheckIsLocked() )
			{
				 text = "Locked";
			}
			
			_hover.UpdateHoverText( text );
		}

		if ( _objectType == OpenClosedStateType.Nothing ) return;

		_audioInstance = FMODUnity.RuntimeManager.CreateInstance( _audioEvent );
		
		var attr = FMODUnity.RuntimeUtils.To3DAttributes(this.transform.position);
		_audioInstance.set3DAttributes( attr );

		_audioInstance.getParameter ("State", out _audioParamState);
 	    _audioInstance.setParameterValue ("Type", (int)_objectType - 1);
		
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

	/// <summary>
	/// Applies the same minus-one offset as OnStart, so a type edited in the inspector reaches a
	/// running instance.
	/// </summary>
	void OnValidate()
	{
		if( _audioInstance != null )
			_audioInstance.setParameterValue ("Type", (int)_objectType - 1);
	}

    void Open_EnterState()
    {
	  if( _firstTime == true )
		{
					_firstTime = false;
		}
		
		// check if the locked script is attached and if the locked state is enabled.. if so.. play rejection and bail
        if( _stateLocked != null && _stateLocked.CheckIsLocked() == true )
		{
			PlayAudio( true );

            // Switching to Closed enters Closed_EnterState, which returns early while the lock
            // state is Locked. The object therefore neither moves nor plays a second sound.
            activeState = OpenClosedState.Closed;
			return; // bail out, as we are now flipping the script to Closed
		}

		if ( _hover )
		{
			_hover.UpdateHoverText( "Close" );
		}

        if(_transformScript) _transformScript.StartAction();
		PlayAudio();
    }

    /// <summary>
    /// A locked object was never opened, so there is no closing movement or sound to play.
    /// </summary>
    void Closed_EnterState()
    {
        // check if the locked script is attached then get the state if the state is Locked bail
		if( _stateLocked != null && _stateLocked.activeState == LockedState.Locked )
		{
			return;
		}

		if ( _hover )
		{
			_hover.UpdateHoverText( "Open" );
		}

	  if( _firstTime == true )
		{
					_firstTime = false;
		}

         if(_transformScript) _transformScript.StartReverseAction();
		PlayAudio();
    }

	
	/// <summary>
	/// Stop then start restarts the clip. isLocked swaps the state parameter for the Locked value
	/// so the rejection sound plays instead of open or close.
	/// </summary>
	void PlayAudio(bool isLocked = false)
	{
		if( _audioInstance != null )
		{
			_audioInstance.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
			if(isLocked == false)  _audioParamState.setValue ((float)activeState);
			else  _audioParamState.setValue ((float)OpenClosedState.Locked);
			_audioInstance.start();
		}
	}
}
