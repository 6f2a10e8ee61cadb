using UnityEngine;

//------------------------------------------------------------------------------
//	___info___
//	One of Lucy's proximity effects (contrast, tunnel vision, blur, audio).
//	MQLucyEffectBehaviour gives it the intensity the effect is at while the
//	player is in her proximity, and takes it back to 0 when out of it.
//------------------------------------------------------------------------------

public abstract class MQProxyBehaviour : MonoBehaviour
{
	float _intensity;

	public float intensity
	{
		get { return _intensity; }
	}

	public void inProximity(float intensity)
	{
		_intensity = intensity;
	}

	public void outOfProximity()
	{
		_intensity = 0f;
	}
}
