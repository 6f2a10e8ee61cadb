/*
 * Drives the light's bounce intensity back and forth between 0 and maxIntensity; each rise or fall
 * lasts 1/speed seconds, so speed 2 gives a half-second ramp.
 */
using UnityEngine;

[RequireComponent ( typeof ( Light ))]
public class MQPingPongBounceLighting : MonoBehaviour 
{
	private Light	_light = null;
	
	public float	speed			= 1.0f;
	public float	maxIntensity	= 1.0f;
	
    #region MonoBehaviour
	private void Start()
	{
		_light = GetComponent <Light> ();
	}
	
	private void Update()
	{
		_light.bounceIntensity = Mathf.PingPong ( Time.time * speed, 1.0f ) * maxIntensity;
	}
    #endregion
}
