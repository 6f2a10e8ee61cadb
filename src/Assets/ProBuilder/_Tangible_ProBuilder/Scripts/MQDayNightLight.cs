/*
 * Sets the sun's angle, the skybox light direction, the ambient sky colour and this light's colour
 * from a time of day. Awake stores the singleton. Start caches the light and its parent and gives
 * RenderSettings a copy of the shared skybox material, so changes do not touch the asset. Start
 * can also subscribe to global time ticks.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class MQDayNightLight : MonoBehaviour 
{
	public Gradient _sunGradient;
	public Gradient _ambientLightGradient;

	public Material _skyboxMaterialShared;

	public bool _registerWithGlobalTime;

	Light _lightComponent;
	Transform _sunHolder;
	Material _skyboxMaterial;

	static MQDayNightLight _instance;
	public static MQDayNightLight instance
	{
		get
		{
			if (!_instance)
			{
				Debug.LogError("MQDayNightLight not instantiated.");
			}
			
			return _instance;
		}
	}

	void Awake() 
	{
		_instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		_lightComponent = GetComponent<Light>();
		_sunHolder = transform.parent;
		
		//ASSIGNING TO A SHARED WHERE IT CAN BE USED BY ALL SCENES - THIS IS A PATTERN WE MIGHT WANT TO REUSE
		if (_skyboxMaterialShared == null)
		{
			Debug.LogError("No skybox material assigned to MQDayNightLight!");
		}
		else
		{
			_skyboxMaterial = new Material(_skyboxMaterialShared);
		}

		RenderSettings.skybox = _skyboxMaterial;

		if (_registerWithGlobalTime)
		{
			MQGlobalTime.RegisterObserver(MQGlobalTime.GlobalTimeEvent.Tick, OnGlobalTimeChanged);
		}
	}

	void OnGlobalTimeChanged(MQGlobalTime.GlobalTimeEvent timeEvent)
	{
		UpdateLighting(MQGlobalTime.GlobalTime);
	}

	public void UpdateLighting(MQTime time)
	{
		// The time becomes fractional hours, which turn the sun 15 degrees per hour about X and
		// sample the gradients at hours divided by 24. Example: 6:30:00 gives 6.5 hours, 97.5
		// degrees and a gradient position of about 0.27.
		float minuteBasedOnSeconds = (float)time.Minute + ((float)time.Second/60f);
		float hourBasedOnMinutes = (float)time.Hour + (minuteBasedOnSeconds/60f);

		float sunAngle = 15f * hourBasedOnMinutes;
		
		Quaternion targetRotation = Quaternion.identity;
		targetRotation.eulerAngles = new Vector3(sunAngle, 0f, 0f);
		_sunHolder.localRotation = targetRotation;


		_skyboxMaterial.SetVector("_LightDir", transform.position.normalized);

		float remapedVal = hourBasedOnMinutes / 24f;

		RenderSettings.ambientSkyColor = _ambientLightGradient.Evaluate(remapedVal);

		_lightComponent.color = _sunGradient.Evaluate (remapedVal);
	}
}
