/*
 * Plays the player's faint and recovery as a chain of coroutines that advance the
 * PlayerFaintState. triggerBlackout sets shouldFaint, whose setter starts respawn. respawn runs
 * faint, which drops the phone, starts the faint sound, locks the player, eases the transform
 * along _nodes and fades to black. It then resets Lucy's faint counter, restores the saved pose,
 * waits for the game manager's load, and runs awaken to unmute, restore volume and unlock the
 * player. States go Fainting, Fainted, Waking, Conscious, and _prevAudioVolume from OnStart is the
 * volume restored at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

/// <summary>
/// Transitions player through the various stages when they faint. Only "faint" routine can be triggered externally.
/// </summary>
public class MQPlayerFaint : TTStateMachineBehaviour<PlayerFaintState> 
{
	#region serialized
	/// <summary>
	/// Fade to black duration, set this before calling "TriggerBlackout".
	/// </summary>
	[SerializeField] private float _fadeToBlackDuration = 0.25f;
	public float fadeToBlackDuration { get { return _fadeToBlackDuration; } set { _fadeToBlackDuration = value; } }

	/// <summary>
	/// Fade to clear duration, set this before calling "TriggerBlackout".
	/// </summary>
	[SerializeField] private float _fadeToClearDuration = 5.0f;
	public float fadeToClearDuration { get { return _fadeToClearDuration; } set { _fadeToClearDuration = value; } }

	/// <summary>
	/// How fast do we fall down, defaults to 2.5 but set this before calling "TriggerBlackout".
	/// </summary>
	[SerializeField] private float _dropSpeed = 2.5f;
	public float dropSpeed { get { return _dropSpeed; } set { _dropSpeed = value; } }

	/// <summary>
	/// Where along the _dropSpeed should we trigger the black fade-out.
	/// </summary>
	[SerializeField, Range ( 0.0f, 1.0f) ] private float _dropBlackoutPoint = 0.8f;
	public float dropBlackoutPoint { get { return _dropBlackoutPoint; } set { _dropBlackoutPoint = value; } }
	#endregion

	public bool fadeToClear { get { return _fadeToClear; } }

    #region private data
    [FMODUnity.EventRef]
    private const string _audioEventFaint = "event:/SFX/Player SFX/Pass Out";
    private FMOD.Studio.EventInstance _audioInstanceFaint;

	/// <summary>
	/// Should we fade back to clear when we "WakeUp".
	/// </summary>
	[HideInInspector] private bool _fadeToClear = false;

	private Coroutine _currentCoroutine = null;

	private Vector3	_originalPos		= Vector3.zero;
	private Quaternion _originalRot		= Quaternion.identity;
	private float _prevAudioVolume		= default ( float );

	private bool _faint = false;

	private MQLucyManager _lucy			= null;
	#endregion

	#region properties
	/// <summary>
	/// Setting true hands respawn and the previous coroutine to
	/// TTExtensions.StartCoroutineAfterNext and keeps the result. Setting false, as awaken does,
	/// only clears the flag.
	/// </summary>
	protected bool shouldFaint { get { return _faint; } set { _faint = value; if ( value ) { _currentCoroutine = TTExtensions.StartCoroutineAfterNext ( this, respawn(), _currentCoroutine ); } } }
	#endregion
	#region public functions
	public void triggerBlackout()
	{	
		shouldFaint	= true;
	}
	#endregion
	
	#region private functions
	#region as IEnumerator
	/// <summary>
	/// The Lucy manager is fetched lazily and cached; if none exists, an error is logged and the
	/// faint still completes.
	/// </summary>
	private IEnumerator respawn()
	{
		yield return StartCoroutine ( faint() );

		if ( !_lucy )
		{
			_lucy = MQLucyManager.instance;

			if ( !_lucy )
			{
				Debug.LogError ( "No instance of MQLucyManager available.", gameObject );
			}
		}

		if ( _lucy )
		{
			_lucy.ResetFaintCounter();
		}

		// Restore transform
		transform.position = _originalPos;
		Debug.Log ( "WakeUp: Restore rotation. Old=\"" + transform.rotation.eulerAngles + "\" New=\"" + _originalRot.eulerAngles + "\"" );
		transform.rotation	= _originalRot;

		//come back inside (the pool), and load proper scene
		yield return MQGameManager.instance.LoadBeforePlayerAwakes();
		yield return StartCoroutine ( awaken() );
	}
	
	public GameObject[] _nodes			= null;
	
	private IEnumerator faint()
	{
        //drop should be where the player holds their mobile phone.
        //which will therefore allow whatever object they're holding to fall to the ground
        MQItem phone = MQInventory.instance.GetItem<MQCommonItems.Common>(MQCommonItems.Common.MobilePhone);
        if(phone)
        {
            MQPocketObject pocketPhone = phone.GetComponent<MQPocketObject>();
            // Assumes the phone item carries an MQPocketObject component.
            pocketPhone.Drop();
        }
        
        //instantiate the audio instance we created
        _audioInstanceFaint = RuntimeManager.CreateInstance(_audioEventFaint);
        //get the attributes
		var attrib = FMODUnity.RuntimeUtils.To3DAttributes(gameObject);
        //set the 3D attribute
        _audioInstanceFaint.set3DAttributes(attrib);

        activeState = PlayerFaintState.Fainting;

		// Slot 0 holds the starting pose, followed by one slot per node. With 3 nodes there are 4
		// entries and 3 segments to lerp through.
		Vector3[] nodePositions		= new Vector3[ _nodes.Length + 1 ];
		Quaternion[] nodeRotations	= new Quaternion[ _nodes.Length + 1 ];
		
		nodePositions[ 0 ]			= transform.position;
		nodeRotations[ 0 ]			= transform.rotation;
				
		_originalPos				= transform.position;
		_originalRot				= transform.rotation;
		// Only the y and w components of the saved rotation are kept for the restore in respawn.
		_originalRot.x				= 0;
		_originalRot.z				= 0;
		
		// Copies node i - 1 into slot i, behind the starting pose.
		for ( int i = 1; i <= _nodes.Length; ++i )
		{
			nodePositions[ i ]		= _nodes[ i - 1 ].transform.position;
			nodeRotations[ i ]		= _nodes[ i - 1 ].transform.rotation;
		}
        
		StartCoroutine ( triggerDropAudio() );
		MQPlayer.instance.LockPlayer ( true );
		
		float animCounter			= 0;
		float frameCounter			= 0;
		
		float time					= 0;
		
		bool triggeredBlackout		= false;

		int index					= 0;

		while ( time < 1.0f )
		{
			// time gains 1/_dropSpeed per second, so the drop lasts _dropSpeed seconds (2.5 s by
			// default).
			time					+= Time.deltaTime * 1.0f / _dropSpeed;

			animCounter = Mathf.Lerp ( 0, 1, TTEasing.EaseInOut ( time, TTEasing.Type.Quadratic ) );
			// Maps eased progress to a segment and a fraction within it. With 3 nodes and
			// animCounter 0.5, 1.5 gives index 1 and fraction 0.5; at animCounter 1, the index is
			// capped to 2 with fraction 1, the last node. _nodes therefore needs at least one
			// entry.
			index			= Mathf.Min ( (int)( animCounter * _nodes.Length ), _nodes.Length - 1 );
			frameCounter	= animCounter * _nodes.Length - index;
		
			transform.position	= Vector3.Lerp ( nodePositions[ index ], nodePositions [ index + 1 ], frameCounter );
			transform.rotation  = Quaternion.Lerp ( nodeRotations [ index ], nodeRotations [ index + 1 ], frameCounter );
		
			// Fires once. The wait inside the loop freezes the drop while the screen fades, and
			// Fainted is set only after the fade.
			if ( !triggeredBlackout && animCounter > _dropBlackoutPoint )
			{
				MQFadeToBlack.instance._fadeDuration	= _fadeToBlackDuration;
				MQFadeToBlack.instance.activeState	= FadeToBlackState.On;
				triggeredBlackout = true;

				yield return new WaitForSeconds ( _fadeToBlackDuration );
				activeState = PlayerFaintState.Fainted;
			}

			yield return MQGameManager.MaintainCoroutines();
		}
	}

	private IEnumerator triggerDropAudio()
	{
		//UI Popups muting sound:
		foreach ( MQProxyBehaviourAudio audio in FindObjectsOfType<MQProxyBehaviourAudio>() ) 
		{
			audio.mute = true;
		}
		
        _audioInstanceFaint.start();
        FMOD.Studio.PLAYBACK_STATE pState = new FMOD.Studio.PLAYBACK_STATE();
        _audioInstanceFaint.getPlaybackState(out pState);
		// Polls the FMOD playback state once per frame until the sound stops playing. Only then is
		// the instance released and the listener volume faded to zero over one second.
		while ( pState == FMOD.Studio.PLAYBACK_STATE.PLAYING )
		{
			yield return 0;
			_audioInstanceFaint.getPlaybackState(out pState);
		}
        _audioInstanceFaint.release();

        yield return StartCoroutine ( lerpAudio ( true, 1.0f ) );
	}
		
	private IEnumerator awaken()
	{
		shouldFaint = false;
		
		// Not awaited, so the volume comes back while the screen clears.
		StartCoroutine ( lerpAudio ( false, 1.0f ) );
			
		activeState = PlayerFaintState.Waking;
		
		if ( _fadeToClear )
		{
			MQFadeToBlack.instance._fadeDuration	= _fadeToClearDuration;
			MQFadeToBlack.instance.activeState	= FadeToBlackState.Off;
			
			yield return new WaitForSeconds ( _fadeToClearDuration );
		}
		
		//UI Popups muting sound:
		foreach ( MQProxyBehaviourAudio audio in FindObjectsOfType<MQProxyBehaviourAudio>() ) 
		{
			audio.mute = false;
		}

		MQPlayer.instance.LockPlayer ( false );
		activeState			= PlayerFaintState.Conscious;
	}

	/// <summary>
	/// speed acts as a duration in seconds. Since time can pass 1 on the last step, the final
	/// assignment sets the exact end volume.
	/// </summary>
	private IEnumerator lerpAudio ( bool toZero, float speed = 1.0f)
	{
		float time					= 0.0f;
		float currentVolume			= AudioListener.volume;
		
		while ( time < 1.0f )
		{
			time				+= Time.deltaTime *  ( 1.0f / speed );
			
			AudioListener.volume = Mathf.Lerp ( currentVolume, ( toZero ? 0.0f : _prevAudioVolume ), TTEasing.EaseInOut ( time, TTEasing.Type.Sine ) );

			yield return MQGameManager.MaintainCoroutines();
		}
		
		AudioListener.volume = ( toZero ? 0.0f : _prevAudioVolume );
	}
	#endregion
	#endregion

    #region MonoBehaviour
	private static MQPlayerFaint	_instance = null;
	
	protected override void OnAwake()
	{
		// The most recently awakened instance becomes the static instance.
		_instance		= this;
		
		base.OnAwake();
	}
	
	protected override void OnStart()
	{
		base.OnStart();
				
		activeState	= PlayerFaintState.Conscious;
		
		_prevAudioVolume = AudioListener.volume;
	}
    
    private void OnDestroy()
    {
        if (_audioInstanceFaint != null)
        {
            // Stops the faint sound at once and releases the instance when the object is destroyed
            // mid-faint.
            _audioInstanceFaint.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            _audioInstanceFaint.release();
        }
    }
	#endregion
	#region properties
	public static MQPlayerFaint instance { get { return _instance; } }
	#endregion 
}
