/*
 * Shakes the main camera by adding a random offset to its position each frame while shaking, and
 * fades the shake out once Off is entered. The single instance is exposed statically. A negative
 * _duration means the shake runs until stopped, and _elapsedTime only advances in finite mode.
 */
using UnityEngine;
using System.Collections;

[TTStateMachineLiveEditor(false)]
public class MQCameraShake : TTStateMachineBehaviour<CameraShake> 
{	
	#region Static Variables
	private static MQCameraShake _instance;

	public static MQCameraShake instance
	{
		get
		{
			return _instance;
		}
	}
	#endregion
	
	#region Private Variables
	//Commonly used variable.
	private bool _shaking;
	private float _elapsedTime;

	#endregion

	#region Editor Variables
	[Range(0.01f, 0.5f)]
	public float _magnitude = 0.25f;
	public float _duration = -1;
	public float _calmTime = 1;
	#endregion

	#region Initialization
	protected override void OnAwake()
	{
		_instance = this;
	}
	#endregion
	
	#region Methods
	private void On_EnterState()
	{
		if(_shaking)
		{
			Debug.LogWarning("Already shaking!");
			return;
		}

		_elapsedTime = 0;

		_shaking = true;

		StartCoroutine(ShakeIt());
	}

	private void Off_EnterState()
	{
		if(!_shaking)
		{
			return;
		}
			 
		// Ends the shake _calmTime seconds from now. The damper fades only the last quarter of the
		// total: elapsed 2 and calm 1 give duration 3, full strength to 2.25 s, then a linear fade
		// to zero. _duration keeps this value for later shakes unless changed.
		_duration = _elapsedTime + _calmTime;
	}

	public void AddDuration(float time)
	{
		_duration += time;
	}

	public void SetIndefinite()
	{
		_duration = -1;
	}

	private IEnumerator ShakeIt()
	{
		Transform _camTransform = Camera.main.transform;
		Vector3 defaultCameraPos = _camTransform.localPosition;

		bool indefinite = _duration < 0;

		while(_shaking)
		{
			// Rechecked every frame so that SetIndefinite, AddDuration or Off can switch modes
			// mid-shake.
			indefinite = _duration < 0;

			Vector3 cameraPos = _camTransform.position;

			Vector3 offset;
			offset.x = Random.Range(-_magnitude, _magnitude);
			offset.y = Random.Range(-_magnitude, _magnitude);
			offset.z = Random.Range(-_magnitude, _magnitude);

			if(!indefinite)
			{
				float percentComplete = _elapsedTime / _duration;
				float damper = 1 -Mathf.Clamp(4f * percentComplete - 3f,0,1);
				offset *= damper;

				_elapsedTime += Time.deltaTime;
			}

			Camera.main.transform.position = cameraPos + offset;
			yield return new WaitForEndOfFrame();

			Camera.main.transform.position = cameraPos;
			if(!indefinite && _elapsedTime >= _duration)
			{
				_shaking = false;
				activeState = CameraShake.Off;
			}

			yield return null;
		}

		Camera.main.transform.localPosition = defaultCameraPos;
	}
	#endregion
}
