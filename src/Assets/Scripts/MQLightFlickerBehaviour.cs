/*
 * Adds a flicker effect to an MQLight. While the state is On, All_Update keeps starting
 * updateLight coroutines. Each one eases the light intensity and colour toward a random target,
 * scales the emission of the on material, and sets the volume of an FMOD loop. Entering Off fades
 * the lights back to the starting values captured by UpdateLightSources and restores the MQLight
 * state. A separate flickerMovement coroutine jitters the transform, and a linked MQLightSwitch
 * stops syncing while the flicker runs. The _coroutineRunning flag is shared by every loop:
 * setting it to false ends the loop that is running, and All_Update starts a new flicker only
 * while it is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using FMODUnity;
using FMOD.Studio;

[TTKeepEnabledWhenInvisible]
public class MQLightFlickerBehaviour : TTStateMachineBehaviour<LightFlickerState> {
	public MQLight _light;
	public Color _colourFrom;
	public Color _colourTo;
	public float _flickerTimeMax = 0.5f;
	public float _flickerTimeMin = 0.2f;
	public float _minIntensity;
	public float _maxIntensity;
	public bool _allowMovement;
	public float _flickerOffset;
	public float _flickerFrequency;
	public float _fadeInSpeed = 2f;
	public float _fadeOutSpeed = 2f;
	public TTEasing.Type _easingType = TTEasing.Type.Linear;
	public bool _disableLightsAfterFlicker;
	public bool _lightOnOff;
	public float _lightOnOffThreshold = 0.1f;
	public MQLightSwitch _lightSwitch;
	public bool _lightSwitchChangeEndsFlicker = true;
	public bool _lightSwitchDoesntChangeWithFlicker = true;
	/// <summary>
	/// Holds the switch's _syncWithMQLights value from before the flicker, so FlickerOff can put it
	/// back.
	/// </summary>
	private bool _lightSwitchSync;
	[EventRef]
	public string _audioEventFlicker = "event:/SFX/Bulb Flicker Loop";

	public bool isActive
	{
		get { return activeState == LightFlickerState.On;}
	}

	private Light[] _sources;
	private LightState _startingState;
	/// <summary>
	/// These parallel arrays line up index by index with _sources. They are rebuilt only when the
	/// number of sources changes.
	/// </summary>
	private bool[] _startingEnabled;
	private float[] _startingIntensity;
	private Color[] _startingColour;
	private Color _startingEmissive;
	private Material _lightOnEmissiveMaterial;
	private bool _emissionEnabled;
	private bool _coroutineRunning;
	private Coroutine _currentCoroutine;
	private EventInstance _audioInstanceFlicker;
	private Vector3 _offset;
	private bool _flickered;


	protected override void OnAwake()
	{
		base.OnAwake();

		_sources = new Light[0];
		if (_light)
		{
			_sources = _light._lightSources;
			_startingState = _light.activeState;
		}
	}

	/// <summary>
	/// The emissive material is set up before UpdateLightSources runs. Otherwise
	/// GetLightMaterialEmission would return black as the captured starting emission.
	/// </summary>
	protected override void OnStart()
	{
		if (_light && _light._onMaterialCopy)
		{
			_lightOnEmissiveMaterial = _light._onMaterialCopy;
			if (_lightOnEmissiveMaterial.mainTexture != null && _lightOnEmissiveMaterial.HasProperty("_EmissionMap") && _lightOnEmissiveMaterial.GetTexture("_EmissionMap") != null)
			{
				_lightOnEmissiveMaterial.EnableKeyword("_EMISSION");
				_emissionEnabled = true;
			}
		}

		//Force update the light sources in case there are any initial
		UpdateLightSources();

		//start the moving of the lights
		StartCoroutine(flickerMovement());
				
		if (_lightSwitch)
		{
			_lightSwitchSync = _lightSwitch._syncWithMQLights;
			if (_lightSwitchDoesntChangeWithFlicker)
			{
				_lightSwitchSync = _lightSwitch._syncWithMQLights;
				_lightSwitch._syncWithMQLights = false;
			}
		}

		if(_lightSwitch != null)
		{
			_lightSwitch.RegisterAllObserver (LightSwitchDelegate, true);
		}
	}

	/// <summary>
	/// OnDisabled stopped every coroutine, so re-enabling while On has to restart the flicker.
	/// </summary>
	protected override void OnEnabled()
	{
		//restart the flicker if the MqLight was on
		if (!_coroutineRunning && activeState == LightFlickerState.On)
		{
			On_EnterState();
		}

		if(_lightSwitch != null)
		{
			_lightSwitch.RegisterAllObserver (LightSwitchDelegate, true);
		}
	}

	/// <summary>
	/// Stopping all coroutines also stops flickerMovement. The audio instance is stopped but kept,
	/// so On_EnterState can restart it.
	/// </summary>
	protected override void OnDisabled()
	{
		//when we become disabled stop all the coroutines in this script
		StopAllCoroutines();

		_coroutineRunning = false;

		if(_audioInstanceFlicker != null)
		{
			_audioInstanceFlicker.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		}

		if(_lightSwitch != null)
		{
			_lightSwitch.RemoveAllObserver (LightSwitchDelegate);
		}
	}

	protected void LightSwitchDelegate(LightSwitchState state)
	{
		// When the flag is set, any change of switch state ends the flicker, whatever the new
		// state.
		if(_lightSwitchChangeEndsFlicker)
		{
			activeState = LightFlickerState.Off;
		}
	}

	protected void On_EnterState()
	{
		// Start audio
		if (_audioEventFlicker.Length > 0) 
		{
			// The instance is created once. Stopping before starting restarts the loop from the
			// beginning at the object's current position.
			if(_audioInstanceFlicker == null )
			{
				_audioInstanceFlicker = RuntimeManager.CreateInstance (_audioEventFlicker);
			}
			FMOD.ATTRIBUTES_3D attr = RuntimeUtils.To3DAttributes(transform.position);
			_audioInstanceFlicker.set3DAttributes (attr);
			_audioInstanceFlicker.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
			_audioInstanceFlicker.start ();
		}

		FlickerOn ();
	}

	private void OnDestroy()
	{
		if(_audioInstanceFlicker != null)
		{
			_audioInstanceFlicker.stop (FMOD.Studio.STOP_MODE.IMMEDIATE);
			_audioInstanceFlicker.release ();
			_audioInstanceFlicker = null;
		}
	}

	/// <summary>
	/// Stops with fade-out and releases the instance, so the next On creates a new one.
	/// </summary>
	protected void Off_EnterState()
	{
		// Stop audio
		if(_audioInstanceFlicker != null)
		{
			_audioInstanceFlicker.stop (FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			_audioInstanceFlicker.release ();
			_audioInstanceFlicker = null;

		}

		FlickerOff ();
	}

	//update the lights effects
	private void All_Update()
	{
		// A new flicker starts only after the previous one has reached both its colour and
		// intensity targets.
		if (activeState == LightFlickerState.On && !_coroutineRunning)
		{
			_currentCoroutine = this.StartCoroutineAfterNext(updateLight(), _currentCoroutine, InterruptCoroutine.No);
		}
	}

	private void FlickerOn()
	{
		// Records whether the switch was syncing, then turns syncing off while the flicker runs.
		if (_lightSwitch && _lightSwitchDoesntChangeWithFlicker)
		{
			if (_lightSwitch._syncWithMQLights)
				_lightSwitchSync = true;
			_lightSwitch._syncWithMQLights = false;
		}

		//get the flicker state back to normal
		_coroutineRunning = false;
		// StopAllCoroutines also kills flickerMovement, so it is restarted right after.
		StopAllCoroutines();
		StartCoroutine(flickerMovement());
		_currentCoroutine = this.StartCoroutineAfterNext(SetFlickerActive(true), _currentCoroutine, InterruptCoroutine.Yes);
	}

	private void FlickerOff()
	{
		if (_lightSwitch && _lightSwitchDoesntChangeWithFlicker)
				_lightSwitch._syncWithMQLights = _lightSwitchSync;

		//stop the light effects (the movement goes on)
		_coroutineRunning = false;
		StopAllCoroutines();
		StartCoroutine(flickerMovement());
		_currentCoroutine = this.StartCoroutineAfterNext(SetFlickerActive(false), _currentCoroutine, InterruptCoroutine.Yes);
	}

	//backwards compatible
	public void enableFlicker(bool active)
	{
		if (active)
			activeState = LightFlickerState.On;
		else
			activeState = LightFlickerState.Off;
	}
	
	/// <summary>
	/// Falls back to Light components on this GameObject when the MQLight has none. Starting values
	/// are captured only on the first call or when the source count changes, so later calls made
	/// mid-flicker never record flickered values as the defaults.
	/// </summary>
	private void UpdateLightSources()
	{
		//update the sources
		_sources = new Light[0];
		if (_light)
		{
			_sources = _light._lightSources;
			_startingState = _light.activeState;
		}
		
		if (_sources.Length <= 0)
			_sources = GetComponents<Light>();
		
		//get the default settings if it hasn't been initialised or if the light sources are bigger than the array
		//store the default settings for the light
		if (_startingEnabled == null || (_sources.Length > 0 && _startingEnabled.Length != _sources.Length))
		{
			//initialise the start arrays
			_startingEnabled = new bool[_sources.Length];
			_startingIntensity = new float[_sources.Length];
			_startingColour = new Color[_sources.Length];
			for (int i = 0; i < _sources.Length; i++)
			{
				_startingEnabled[i] = _sources[i].enabled;
				_startingIntensity[i] = _sources[i].intensity;
				_startingColour[i] = _sources[i].color;
			}
			
			//save the emmission of the material of the light
			_startingEmissive = GetLightMaterialEmission();
		}

	}



	/// <summary>
	/// Fades from the values each light has now. Fading in eases toward _minIntensity and
	/// _colourTo. Fading out eases toward the captured starting values, or toward zero intensity
	/// when _disableLightsAfterFlicker is set. Once the first source comes within 0.01 of the
	/// target, every light is reset to its starting intensity and colour and the loop ends. After a
	/// fade-in, All_Update then begins flickering from those values.
	/// </summary>
	private IEnumerator SetFlickerActive(bool active)
	{
		UpdateLightSources();
		_coroutineRunning = true;
		float time = 0;
		while (_coroutineRunning)
		{
			time += Time.deltaTime;

			for (int i = 0; i < _sources.Length; i++)
			{
				//store the target array
				float currentIntensity = _sources[i].intensity;
				float targetIntensity = 0;
				Color currentColour = _sources[i].color;
				Color targetColour;

				if (active)
				{
					targetIntensity = _minIntensity;
					targetColour = _colourTo;
				}
				else
				{
					//store the target array
					if (!_disableLightsAfterFlicker)
						targetIntensity = _startingIntensity[i];
					targetColour = _startingColour[i];

					//disable or enable all the lights
					for (int j = 0; j < _sources.Length; j++)
					{
						// During a fade-out, every frame restores the original enabled flags and
						// MQLight state.
						_sources[j].enabled = _startingEnabled[j];
					}

					if (_light)
					{
						_light.activeState = _startingState;
					}
				}

				//set
				_sources[i].intensity = Mathf.Lerp(currentIntensity, targetIntensity, TTEasing.EaseInOut(time / (active ? _fadeInSpeed : _fadeOutSpeed), _easingType));
				_sources[i].color = Color.Lerp(currentColour, targetColour, TTEasing.EaseInOut(time / (active ? _fadeInSpeed : _fadeOutSpeed), _easingType));

				//use the first source to determine the non flicker end
				if (i == 0)
				{
					//set the material then 
					SetLightMaterialEmission(_sources[0].intensity);

					if (_sources[0].intensity.Approximately(targetIntensity, 0.01f))
					{
						//disable or enable all the lights
						for (int j = 0; j < _sources.Length; j++)
						{
							_sources[j].intensity = _startingIntensity[j];
							_sources[j].color = _startingColour[j];
						}

						//set the material then 
						SetLightMaterialEmission(1);
						_coroutineRunning = false;
					}
				}
			}

			//faded out: disable the lights if asked to
			if (!active && !_coroutineRunning && _disableLightsAfterFlicker)
			{
				for (int j = 0; j < _sources.Length; j++)
					_sources[j].enabled = false;
				if (_light)
					_light.activeState = LightState.Off;
			}

			yield return MQGameManager.MaintainCoroutines();
		}
	}


	/// <summary>
	/// Alternates frames: a displacement is applied on one frame and subtracted on the next, so the
	/// object never drifts. A new offset is drawn on any frame with probability _flickerFrequency.
	/// For example, 0.1 gives about one jump per ten frames when the object is not displaced.
	/// </summary>
	private IEnumerator flickerMovement()
	{
		while (true)
		{
			if (_allowMovement)
			{
				if (_flickered)
				{
					transform.position -= _offset;
					_flickered = false;
				}
				else if (UnityEngine.Random.Range(0f, 1f) < _flickerFrequency)
				{
					// Each axis gets a random value between -_flickerOffset and +_flickerOffset.
					_offset.x = UnityEngine.Random.Range(_flickerOffset, -_flickerOffset);
					_offset.y = UnityEngine.Random.Range(_flickerOffset, -_flickerOffset);
					_offset.z = UnityEngine.Random.Range(_flickerOffset, -_flickerOffset);
					transform.position += _offset;
					_flickered = true;
				}
			}

			yield return MQGameManager.MaintainCoroutines();
		}

	}



	/// <summary>
	/// A single flicker step. It eases all sources from the current state of source 0 to a random
	/// colour and a random intensity, taking a random time between _flickerTimeMin and
	/// _flickerTimeMax.
	/// </summary>
	private IEnumerator updateLight()
	{
		UpdateLightSources();
		
		//setup the flicker variables
		float ratio = UnityEngine.Random.Range(0f, 1f);
		float speed = UnityEngine.Random.Range(_flickerTimeMin, _flickerTimeMax);
		float targetIntensity = UnityEngine.Random.Range(_minIntensity, _maxIntensity);
		// The target is clamped to the range 0 to 8; for example, a draw of 9.3 becomes 8.
		targetIntensity = (targetIntensity > 8f ? 8f : (targetIntensity < 0f ? 0f : targetIntensity));
		float startIntensity = _sources[0].intensity;
		float intensity = startIntensity;
		Color startColour = _sources[0].color;
		Color color = startColour;
		Color targetColour;
		// A ratio of 0.25 gives a colour that is 25% _colourFrom and 75% _colourTo.
		targetColour.r = (ratio * _colourFrom.r) + ((1 - ratio) * _colourTo.r);
		targetColour.g = (ratio * _colourFrom.g) + ((1 - ratio) * _colourTo.g);
		targetColour.b = (ratio * _colourFrom.b) + ((1 - ratio) * _colourTo.b);
		targetColour.a = 1;
		float time = 0;
		bool colour = false;
		bool luminosity = false;
		_coroutineRunning = true;
		float audioScalar = _maxIntensity - _minIntensity;

		while (_coroutineRunning)
		{
			time += Time.deltaTime;
			
			//calculate the ease
			float easeAmount = TTEasing.EaseInOut(time / speed, _easingType);
			
			//perform the flicker
			color = Color.Lerp(startColour, targetColour, easeAmount);
			intensity = Mathf.Lerp(startIntensity, targetIntensity, easeAmount);
			
			// assign the color of all light sources
			for (int i=0; i<_sources.Length; ++i) 
			{
				_sources[i].color = color;
				_sources[i].intensity = intensity;
			}
			
			SetLightMaterialEmission(intensity);
			
			if (_lightOnOff)
			{
				// While the intensity is still within the threshold of where this step started,
				// the lights are switched fully off and the MQLight is set Off; after that they
				// are switched back on.
				if (Mathf.Abs(intensity - startIntensity) < _lightOnOffThreshold)
				{
					//disable all the lights
					if (_light)
						_light.activeState = LightState.Off;

					foreach (Light light in _sources)
						light.enabled = false;
				}
				else
				{
					//enable all the lights
					if (_light)
						_light.activeState = LightState.On;

					foreach (Light light in _sources)
						light.enabled = true;
				}
			}
			
			// if colour has been reached, set final values and break out the loop
			if (color.r.Approximately(targetColour.r, 0.01f) && color.g.Approximately(targetColour.g, 0.01f) && color.b.Approximately(targetColour.b, 0.01f)) 
			{
				for (int i=0; i<_sources.Length; ++i) 
				{
					_sources[i].color = targetColour;	
				}
				colour = true;
			}
			
			// if intensity has been reached, set final values and break out the loop
			if (intensity.Approximately(targetIntensity, 0.01f))
			{
				for (int i=0; i<_sources.Length; ++i)
				{
					_sources[i].intensity = targetIntensity;	
				}
				
				SetLightMaterialEmission(targetIntensity);
				luminosity = true;
			}

			// Audio
			if (_audioInstanceFlicker != null)
			{
				// Volume follows where the intensity sits between the minimum and maximum. For
				// example, with a minimum of 0.5 and a maximum of 2.5, an intensity of 1.5 gives
				// 0.5.
				float audioScale = Mathf.Clamp((intensity - _minIntensity)/audioScalar, 0.0f, 1.0f);
				_audioInstanceFlicker.setVolume (audioScale);
			}
			
			//end the coroutine loop if both colour and intensity have been reached
			if (luminosity && colour) 
			{
				_coroutineRunning = false;
			}
			else
			{
				yield return MQGameManager.MaintainCoroutines();
			}
		}

	}

	/// <summary>
	/// Scales the captured starting emission by the given factor, so 1 restores it and 0 makes it
	/// black. It then refreshes dynamic GI for the MQLight's renderers. This does nothing unless
	/// OnStart found an emission map.
	/// </summary>
	public void SetLightMaterialEmission(float emission)
	{
		//adjust the emissive keyword
		if (_lightOnEmissiveMaterial != null && _emissionEnabled)
		{
			float r = _startingEmissive.r * emission;
			float g = _startingEmissive.g * emission;
			float b = _startingEmissive.b * emission;
			float a = _startingEmissive.a * emission;
			_lightOnEmissiveMaterial.SetColor("_EmissionColor", new Color(r, g, b, a));

			//update the light bounces
			foreach (Renderer re in _light._lightRenderer)
			{
				DynamicGI.UpdateMaterials(re);
			}
			
			//update the lights
			DynamicGI.UpdateEnvironment();
		}
	}
	
	/// <summary>
	/// Returns black when emission was not enabled, and that black becomes the captured starting
	/// emission.
	/// </summary>
	public Color GetLightMaterialEmission()
	{
		//adjust the emissive keyword
		if (_lightOnEmissiveMaterial != null && _emissionEnabled)
		{
			return _lightOnEmissiveMaterial.GetColor("_EmissionColor");
		}
		
		return Color.black;
	}

}
