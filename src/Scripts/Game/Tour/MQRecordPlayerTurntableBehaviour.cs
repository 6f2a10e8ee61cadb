using UnityEngine;
using System.Collections;

public class MQRecordPlayerTurntableBehaviour : MonoBehaviour {

	// Duration of the transition to a new speed.
	public float _transitionSpeed = 1f;

	public TTEasing.Type _easingType;
	
	private MQRecordPlayerBehaviour _player;

	private bool _coroutineIsRunning;
	private float _rpm;
	private float _currentSpeed;
	
	#region Accessors
	public float rpm {
		get { return _rpm; }
		set { _rpm = value; }
	}
	
	public float currentSpeed {
		get { return _currentSpeed; }
	}
	#endregion

	// Store the player.
	private void Start () {
		_player = GetComponentInParent<MQRecordPlayerBehaviour> ();
	}

	// Starts the coroutine of the speed update.
	public void triggerSpeedUpdate () {
		StartCoroutine (updateSpeed ());
	}
	
	private void Update () {
		if (transform.childCount > 0) {

			// If the record player is on or the rpm is 0 and the coroutine is running -> rotate.
			if (_player.playerOn || rpm == 0 && _coroutineIsRunning) {
				transform.RotateAround (transform.position, transform.up, currentSpeed * Time.deltaTime);

				// Prevent the record from being picked up during the transition time.
				if (transform.GetChild(0).GetComponent<MQPickupableBehaviour> ()) {
					transform.GetChild (0).GetComponent<MQPickupableBehaviour> ().enabled = false;
				}
			} else {

				// If the record turntables currentSpeed is 0 and the arm is not on top of the record -> make it pickupable.
				if (currentSpeed == 0 && !_player.GetComponentInChildren<MQRecordPlayerArmBehaviour> ().isOnVinyl) {
					if (transform.GetChild (0).GetComponent<MQPickupableBehaviour> ()) {
						transform.GetChild (0).GetComponent<MQPickupableBehaviour> ().enabled = true;		
					}
				}
			}
		}
	}

	// Function that delays the actual rotation of the record. 
	// Times will always be calculated relative to the time that has passed when executing this coroutine.
	private IEnumerator updateSpeed () {
		_coroutineIsRunning = true;
		
		float time = 0F;
		float startSpeed = currentSpeed;
		float targetRPM = rpm;
		
		while (_coroutineIsRunning) {

			// If the rpm has changed from user input; re-calculate to prevent the wrong speed.
			if (targetRPM != rpm) {
				targetRPM = rpm;

				time = 0;
				startSpeed = currentSpeed;
			}
			time += Time.deltaTime;

			// _transitionSpeed must be above zero. With 1 second and 0.5 seconds elapsed, the
			// eased progress at 0.5 is passed to Lerp.
			_currentSpeed = Mathf.Lerp(startSpeed, targetRPM, TTEasing.EaseInOut(time / _transitionSpeed, _easingType));

			yield return MQGameManager.MaintainCoroutines();

			// When the current speed's value is the same as the targetRpm; exit the loop.
			if(TTApproximately.Approximately(currentSpeed, targetRPM, 0.01F) ) {
				_currentSpeed = targetRPM;
				_coroutineIsRunning = false;
			}
		}
	}
}
