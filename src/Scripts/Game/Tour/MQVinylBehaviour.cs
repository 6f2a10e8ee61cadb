/*
 * Plays a record's sound through an FMOD event that is created on the first Play and reused until
 * it is stopped. Stop sets the Vinyl FX parameter to 0 and releases the instance after
 * ScratchDuration seconds. A Play within that window cancels the pending release and resumes the
 * same instance.
 */
using UnityEngine;

public class MQVinylBehaviour : MonoBehaviour
{ 
	public const float ScratchDuration = 1.3F;
	
	//Audio stuff
	public string _vinylAudio = "event:/Musical/Record 1 Jazz";
	private FMOD.Studio.EventInstance _audioInstance;
	private FMOD.Studio.ParameterInstance _audioVinylParam;
	private FMOD.Studio.ParameterInstance _audioDoorParam;
	
	// Audio enums
	public PlaybackSpeed _speed;
	public VinylSize _size;
	
	// Bools
	public bool _isPlaying;

	public void Play(){
		CancelInvoke("StopRecordPlayer");
		if (_audioInstance == null){
			_audioInstance = FMODUnity.RuntimeManager.CreateInstance(_vinylAudio);
			_audioInstance.getParameter("Vinyl FX", out _audioVinylParam);
			_audioInstance.getParameter("Door State", out _audioDoorParam);
			// Hands the Door State parameter to the living room zone component.
			MQZoneManager.instance.GetZoneComponent(MQZoneManager.Zone.F1_LivingRoom).RegisterAudioParam(_audioDoorParam);
			_audioInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject));
		}

		_audioVinylParam.setValue(1);
		_audioInstance.start();
	}
	
	public void Stop(){
		if (_audioInstance != null){
			_audioVinylParam.setValue(0);
			Invoke("StopRecordPlayer", ScratchDuration);
		}
	}
	
	private void StopRecordPlayer(){
		if (_audioInstance != null){
			_audioInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			_audioInstance.release();
			_audioInstance = null;
		}
	}
	
	/// <summary>
	/// Moves the playback position back by the given milliseconds. A negative value moves it
	/// forward instead.
	/// </summary>
	public void Stutter(int miliseconds){
		if (_audioInstance != null){
			int timelinePosition = 0;
			_audioInstance.getTimelinePosition(out timelinePosition);
			timelinePosition -= miliseconds;
			_audioInstance.setTimelinePosition(timelinePosition);
		}
	}
	
	/// <summary>
	/// Disabling releases the instance at once, with no scratch delay.
	/// </summary>
	void OnDisable () {
		if(_audioInstance != null){
			OnDestroy();
		}	
	}

	void OnDestroy()
	{
		if (_audioInstance != null){
			_audioInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			_audioInstance.release();
			_audioInstance = null;
		}
	}
}
