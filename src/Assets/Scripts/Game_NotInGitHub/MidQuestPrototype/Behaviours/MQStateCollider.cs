/*
 * Tracks whether anything is inside a trigger collider, moving between Inside and NotInside as
 * trigger events arrive.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class MQStateCollider : TTStateMachineBehaviour<MQStateColliderState>
{
	protected override void OnStart()
	{
		// A non-trigger collider receives no trigger events, so the behaviour disables itself but
		// still goes on to fix the layer.
		if(!GetComponent<Collider>().isTrigger)
		{
			Debug.LogWarning("Attached Collider is not a trigger! Behaviour may not work as intended.");
			enabled = false;
		}

		int colliderLayer = LayerMask.NameToLayer("Trigger Collider");

		if (gameObject.layer != colliderLayer)
		{
			Debug.LogWarning(gameObject.name + "'s layer is not set to Trigger Collider. Setting it anyway.");
			gameObject.layer = colliderLayer;
		}

		activeState = MQStateColliderState.NotInside;
	}

	private void All_OnTriggerEnter(Collider col)
	{
		activeState = MQStateColliderState.Inside;
	}

	private void All_OnTriggerExit(Collider col)
	{
		activeState = MQStateColliderState.NotInside;
	}
}
