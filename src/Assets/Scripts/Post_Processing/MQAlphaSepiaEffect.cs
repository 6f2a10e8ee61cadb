using UnityEngine;

//the sepia image effect on the main camera; MQGhostlyVisual fades and pulses its intensity
public class MQAlphaSepiaEffect : MonoBehaviour
{
	[SerializeField] float _intensity;

	public float intensity
	{
		get { return _intensity; }
		set { _intensity = value; }
	}
}
