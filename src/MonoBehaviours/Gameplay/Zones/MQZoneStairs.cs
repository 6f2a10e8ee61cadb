/*
 * Marks the player's movement script as on stairs while any collider is inside this trigger, and
 * clears the flag when one leaves.
 */
using UnityEngine;

public class MQZoneStairs : MonoBehaviour {
	TTMoveScript _movementScript;


	// Setup
	private void Start() {
		_movementScript = MQPlayer.instance.moveScript;
	}

	// Collision
	private void OnTriggerEnter(Collider col) {
		_movementScript.isOnStairs = true;
	}
	
	private void OnTriggerExit(Collider col) {
		_movementScript.isOnStairs = false;
	}
}
