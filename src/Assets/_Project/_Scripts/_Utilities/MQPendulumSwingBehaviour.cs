/*
 * Rocks an object about its starting z rotation by a sine with a 2 second period and an amplitude
 * of _maxSwingDistance degrees.
 */
using UnityEngine;

public class MQPendulumSwingBehaviour : MonoBehaviour {
    private float _time = 0.0f;
    private Vector3 _startingRotation;
    public float _maxSwingDistance = 5.0f; //measured in euler angles
    // Use this for initialization
    void Start () {
        _startingRotation = transform.rotation.eulerAngles;
	}
	
	void FixedUpdate () {
        _time += Time.deltaTime;
        // Wrapping keeps _time in [0, 2). With the default 5, t = 0.5 gives +5 degrees and t = 1.5
        // gives −5 degrees.
        if(_time >= 2.0f)
        {
            _time -= 2.0f;
        }
        transform.rotation = Quaternion.Euler(new Vector3(_startingRotation.x, _startingRotation.y, _startingRotation.z + _maxSwingDistance * Mathf.Sin(_time * Mathf.PI)));
	}
}
