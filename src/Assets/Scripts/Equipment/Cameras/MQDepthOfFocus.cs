/*
 * Focuses the camera's DepthOfFieldScatter by distance. Whenever the camera transform has changed,
 * a forward raycast up to _maxDistance picks the target: the hit distance, or else the maximum.
 * Each frame focalLength eases toward that target at _shiftSpeed. Without the effect on the
 * camera, this object deactivates itself.
 */
using UnityEngine;

public class MQDepthOfFocus : MonoBehaviour 
{
	private DepthOfFieldScatter _field;
	private Transform _focalTrans;
	public Camera _camera;
	private Transform _camTrans;
	public float _maxDistance = 10f;
	public float _shiftSpeed = 1f;
	private float _focalLength;

	// Use this for initialization
	void Start () 
	{
		if(_camera == null)
		{
			_camera = Camera.main;
		}

		_camTrans = _camera.transform;
		_field = _camTrans.GetComponent<DepthOfFieldScatter>();

		if(!_field)
		{
			Debug.LogWarning("DepthOfFieldScatter not found. Disablging MQDepthOfFocus");
			gameObject.SetActive(false);
			return;
		}

		_focalTrans = transform;

		_field.focalTransform = _focalTrans;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(_camTrans.hasChanged)
		{
			_field.focalTransform = null;

			RaycastHit hit;

			if(Physics.Raycast(_camTrans.position, _camTrans.forward, out hit, _maxDistance))
			{
				_focalLength = hit.distance;
			}
			else
			{
			 _focalLength = _maxDistance;
			}
		}		

		_field.focalLength = Mathf.Lerp(_field.focalLength, _focalLength, Time.deltaTime * _shiftSpeed);
	}
}
