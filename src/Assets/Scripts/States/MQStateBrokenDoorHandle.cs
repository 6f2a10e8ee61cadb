/*
 * Releases every rigidbody constraint when the Broken state is entered, letting physics move and
 * spin the object freely.
 */
using UnityEngine;

using TTSDK;

public class MQStateBrokenDoorHandle : TTStateMachineBehaviour<BrokenDoorHandleState> {

	private Rigidbody _rigidbody;

	protected override void OnStart() {
		_rigidbody = GetComponent<Rigidbody>();
	}


	void Broken_EnterState() {

		_rigidbody.constraints = RigidbodyConstraints.None;

	}
}
