/*
 * Fades sepia, screen-overlay and bloom effects on the main camera in or out together, then keeps
 * them pulsing while on. turnOnVisuals and turnOffVisuals stop the opposite work and start bloom.
 * bloom snaps all three to the transition intensities and eases them toward the main values or
 * zero, and when fading in it then starts pulseVisuals. Start must run before any call, since it
 * fetches the camera components and builds the coroutine dictionary.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;

public class MQGhostlyVisual : MonoBehaviour {

    #region editor variables

    [Header("Transition Audio")]
    public AudioClip _transitionAudio;

    [Header("Transition effect")]
    public float _bloomTransitionIntensity;
    public float _sepiaTransitionIntensity;
    public float _overlayTransitionIntensity;
    public float _entryDuration;
    public bool _tieDurationToAudio;

    [Header("Main Effect Overlay Settings")]
    public float _overlayIntensity;
    public float _overlayRange;
    public Texture2D _overlayTexture;

    [Header("Main Effect Sepia Settings")]
    public float _sepiaIntensity;
    public float _sepiaRange;

    [Header("Main Effect Bloom Setings")]
    public float _bloomIntensity;
    public float _bloomRange;

    [Header("Speed")]
    public float _pulseSpeed;

    #endregion

    #region private variables

    private MQAlphaSepiaEffect _sepia;
    private BloomAndLensFlares _bloom;
    private ScreenOverlay _overlay;

    /// <summary>
    /// Keys each running coroutine by a descriptor, so that a new run under the same key replaces
    /// and stops the old one.
    /// </summary>
    private Dictionary<string, IEnumerator> _runningCoroutines;

    private float _pulseTime;

	private static MQGhostlyVisual _instance;

	private bool _effectIsActive;

    #endregion

    #region public variables
	public static MQGhostlyVisual instance
	{
		get
		{
			if(_instance == null)
			{
				Debug.LogError("MQGhostlyVisual instance not set.");
			}

			return _instance;
		}
	}

	public bool effectIsActive 
	{
		get 
		{
			return _effectIsActive;
		}
	}
    #endregion

    #region constants
    private readonly string _crkFadeIn = "FADE IN";
    private readonly string _crkFadeOut = "FADE OUT";
    private readonly string _crkActiveEffect = "ACTIVE EFFECT";
    #endregion
    #region helpers
    /// <summary>
    /// Stops whatever coroutine is stored under descriptor, stores the new one and starts it, so at
    /// most one coroutine per key is tracked.
    /// </summary>
    private void TriggerCoroutine(IEnumerator coroutine, string descriptor)
    {
        if (!_runningCoroutines.ContainsKey(descriptor))
        {
            _runningCoroutines.Add(descriptor, coroutine);
        }
        else
        {
            StopCoroutine(_runningCoroutines[descriptor]);
            _runningCoroutines[descriptor] = coroutine;
        }
        StartCoroutine(_runningCoroutines[descriptor]);
    }

    /// <summary>
    /// Stops the stored coroutine but leaves its entry in place; the next TriggerCoroutine for that
    /// key replaces it.
    /// </summary>
    private void StopRunningCoroutine(string descriptor)
    {
        if (_runningCoroutines.ContainsKey(descriptor))
        {
            StopCoroutine(_runningCoroutines[descriptor]);
        }
    }
    #endregion

    #region initialization
    public void Awake()
	{
		_instance = this;
	}
    public void Start()
    {
        _runningCoroutines = new Dictionary<string, IEnumerator>();
        _sepia = Camera.main.gameObject.GetComponent<MQAlphaSepiaEffect>();
        _bloom = Camera.main.gameObject.GetComponent<BloomAndLensFlares>();
        _overlay = Camera.main.gameObject.GetComponent<ScreenOverlay>();

        _overlay.texture = _overlayTexture;
        _overlay.blendMode = ScreenOverlay.OverlayBlendMode.AlphaBlend;

        _overlay.enabled = false;
        _sepia.enabled = false;
        _bloom.enabled = false;
    }
    
	#endregion

	#region methods

	public void turnOnVisuals()
    {
        StopRunningCoroutine(_crkFadeOut);
        StopRunningCoroutine(_crkActiveEffect);
        TriggerCoroutine(bloom(true), _crkFadeIn);
    }


    public void turnOffVisuals()
    {
        _effectIsActive = false;
        StopRunningCoroutine(_crkFadeIn);
        StopRunningCoroutine(_crkActiveEffect);
        TriggerCoroutine(bloom(false), _crkFadeOut);
    }

    public IEnumerator bloom(bool enable)
    {
		_effectIsActive = enable; 

        if (!_sepia.enabled)
        {
            _sepia.enabled = true;
        }

        if(!_overlay.enabled)
        {
            _overlay.enabled = true;
        }

        if (!_bloom.enabled)
        {
            _bloom.enabled = true;
        }

        _bloom.bloomIntensity = _bloomTransitionIntensity;        

        _sepia.intensity = _sepiaTransitionIntensity;
        _overlay.intensity = _overlayTransitionIntensity;

        bool coroutineFinished = false;
        float time = 0f;

        float targetBloom = enable ? _bloomIntensity : 0;
        float targetSepia = enable ? _sepiaIntensity : 0 ;
        float targetOverlay = enable ? _overlayIntensity : 0;

        while (!coroutineFinished)
        {
			// time is the fraction of the transition, scaled by the audio clip length or by
			// _entryDuration. Each Lerp starts from the current value rather than the start, so
			// every frame closes a growing share of the remaining gap. For example, with 2 s and
			// 0.02 s frames, time is 0.01, then 0.02, and so on.
			time += Time.deltaTime * (1.0f / (_tieDurationToAudio ? _transitionAudio.length : _entryDuration));

            _bloom.bloomIntensity = Mathf.Lerp(_bloom.bloomIntensity, targetBloom, time);				
            _sepia.intensity = Mathf.Lerp(_sepia.intensity, targetSepia, time);
            _overlay.intensity = Mathf.Lerp(_overlay.intensity, targetOverlay, time);

					
            // When all three pass the Approximately check with 0.01, they are set exactly to the
            // targets and the loop ends; otherwise it waits a frame.
            if (_bloom.bloomIntensity.Approximately(targetBloom, 0.01f)
            	&& _sepia.intensity.Approximately(targetSepia, 0.01f)
                && _overlay.intensity.Approximately(targetOverlay, 0.01f))
            {
                _bloom.bloomIntensity = targetBloom;
                _sepia.intensity = targetSepia;
                _overlay.intensity = targetOverlay;

                coroutineFinished = true;
            }
            else 
            { 	
                 yield return MQGameManager.MaintainCoroutines();
            }
        }


		// Fading out leaves the effects enabled at zero intensity; only a fade-in hands over to
		// the pulse.
		if (enable) 
		{			
			Debug.Log("Triggering pulseVisuals coroutine.");
			TriggerCoroutine(pulseVisuals(), _crkActiveEffect);
		}

		_effectIsActive = enable;
    }

	public IEnumerator pulseVisuals()
    {     
        while (true)
        {  
			// _pulseTime wraps at 2π and persists between runs, so a new pulse resumes the phase
			// where the last one stopped.
			_pulseTime += Time.deltaTime * _pulseSpeed;

			if(_pulseTime > Mathf.PI * 2)
			{
				_pulseTime -= (Mathf.PI * 2);
			}

			// Sepia follows sine, overlay the opposite sine and bloom cosine, each around its main
			// intensity. At phase π/2, sepia is at intensity plus range, overlay at intensity
			// minus range, and bloom at its main value.
			_sepia.intensity = _sepiaIntensity + _sepiaRange * Mathf.Sin(_pulseTime);
			_overlay.intensity = _overlayIntensity + _overlayRange * -Mathf.Sin(_pulseTime);
			_bloom.bloomIntensity = _bloomIntensity + _bloomRange * Mathf.Cos(_pulseTime);

			yield return MQGameManager.MaintainCoroutines();
        }
    }
	#endregion

}
