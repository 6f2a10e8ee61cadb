using System;
using UnityEngine;


public class MQRainMaster : TTStateMachineBehaviour<MQRainMaster.RainIntensity>
{
    [FMODUnity.EventRef]
    private string _audioEvent = "event:/SFX/Ambient FX/Rain System";
    private FMOD.Studio.EventInstance _audioInstance;
    private FMOD.Studio.ParameterInstance _audioParamIntensity;

    //positions and 'stepping' system
    private Transform _transformPlayer;
    private Vector3 _currentPosition = Vector3.zero;
    private int _currentNodeIndex;
    private Transform[] _rainNodes;

    //intensity
    private float[] _intensityRanges = {0.0f, 0.2f, 0.4f, 0.4f};
    private float _baseIntensity;
    private float _intensityRange;



    //instance property
    private static MQRainMaster _instance = null;
    public static MQRainMaster instance
    {
        get { return _instance; }
    }


    protected override void OnAwake()
    {
        _instance = this;
        _audioInstance = FMODUnity.RuntimeManager.CreateInstance(_audioEvent);
        _audioInstance.getParameter("Intensity", out _audioParamIntensity);
    }


    protected override void OnStart()
    {
        //get the player
        _transformPlayer = MQPlayer.instance.transform;

        //store the child nodes for easy update later to make the sound sound better
        _rainNodes = new Transform[transform.childCount];
        for (int i = 0; i < _rainNodes.Length; i++)
            _rainNodes[i] = transform.GetChild(i);

        //hook to update
        MQGameManager.RegisterObserver(MQGameManager.Event.Started, GameHasLoaded);

        // Stays disabled until GameHasLoaded turns it on.
        enabled = false;
    }


    protected override void OnStateChanged()
    {
        //on state switched off
        if (activeState == RainIntensity.Off)
        {
            // Off stops the audio with a fade-out and zeroes the intensity.
            ToggleRain(true);
            SetRainIntensity(0);
        }
        else
        {
            //switched to on or increase in intensity

            //turn on
            ToggleRain(false);

            //set the intensity range
            _baseIntensity = 0;
            // The base is the sum of the bands below the active state. For Medium (2) that is 0 +
            // 0.2 = 0.2, with a range of 0.4.
            for (int i = 0; i < (int)activeState; i++)
                _baseIntensity += _intensityRanges[i];
            _intensityRange = _intensityRanges[(int)activeState];

            //set the intensity range at the floor minimum level
            SetRainIntensity(_baseIntensity);

            //turn on the audio
            FMOD.Studio.PLAYBACK_STATE playbackState;
            _audioInstance.getPlaybackState(out playbackState);
            // Starts only when not playing, so raising the intensity does not restart the sound.
            if (playbackState != FMOD.Studio.PLAYBACK_STATE.PLAYING)
            {
                _audioInstance.start();
            }
        }

        base.OnStateChanged();
    }


    private void OnDestroy()
    {
        if (_audioInstance != null)
        {
            _audioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            _audioInstance.release();
            _audioInstance = null;
        }
    }


    /// <summary>
    /// Flips the component and pauses the audio exactly when the component ends up disabled.
    /// </summary>
    public void ToggleRain()
    {
        enabled = !enabled;
        ToggleRain(!enabled);
    }


    public void ToggleRain(bool pause)
    {
        if (pause)
        {
            _audioInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        else
        {
            _audioInstance.start();
        }
    }


    private void All_Update()
    {
        //don't do anything if set to off
        if (activeState == RainIntensity.Off)
            return;

        //check which node is closest to the player and update the position
        Vector3 tempPos = _transformPlayer.position;

        // Calculate distance to player's last known position
        float distance = (tempPos - _currentPosition).sqrMagnitude;
        int closestNodeIndex = _currentNodeIndex;
        bool closestNodeWasFound = false;

        // Search if there are closer available nodes
        for (int i = 0; i < _rainNodes.Length; ++i)
        {
            // The current node is skipped, so the emitter moves only when another node is strictly
            // closer than the current one.
            if (i == _currentNodeIndex)
            {
                continue;
            }

            float newDistance = (_rainNodes[i].position - tempPos).sqrMagnitude;

            if (newDistance < distance)
            {
                distance = newDistance;
                closestNodeIndex = i;
                closestNodeWasFound = true;
            }
        }

        //update position
        if (closestNodeWasFound == true)
        {
            _currentNodeIndex = closestNodeIndex;
            Vector3 newPosition = _rainNodes[_currentNodeIndex].position;

            UpdateEmitterPosition(newPosition);
        }

        //update the rain intensity 
        float newIntensity = UnityEngine.Random.Range(_baseIntensity, (_baseIntensity + _intensityRange));
        SetRainIntensity(newIntensity);
    }


    public void SetRainIntensity(float value)
    {
        _audioParamIntensity.setValue(value);
    }


    private void GameHasLoaded(MQGameManager.Event eventType)
    {
        enabled = true;

        //force a new position
        OnStateChanged();
        All_Update();
    }


    private void UpdateEmitterPosition(Vector3 pos)
    {
        FMOD.ATTRIBUTES_3D emitterPos = FMODUnity.RuntimeUtils.To3DAttributes(pos);
        _audioInstance.set3DAttributes(emitterPos);
        // Keeps the emitter position for the next closest-node comparison.
        _currentPosition = pos;
    }


    //---------------------INTENSITY--------------------

    public enum RainIntensity
    {
        Off,
        Low,
        Medium,
        High
    }
}
