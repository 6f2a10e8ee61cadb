/*
 * On entering the Force state, pushes and spins the attached Rigidbody once, then drops straight
 * back to NoForce.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class MQStateApplyForce : MQUnseenStateBehaviour<ApplyForceState>
{
	public Vector3 _force;
	public Vector3 _torque;

	private void Force_EnterState()
	{
		Rigidbody _rigidBody = GetComponent<Rigidbody>();

		if (_rigidBody)
		{
			// make sure the object isn't kinematic
			_rigidBody.isKinematic = false;
			_rigidBody.AddForce(_force);
			_rigidBody.AddTorque(_torque);
		}
		// Switching back at once keeps the push to a single application.
		activeState = ApplyForceState.NoForce;
	}
}
