/*
 * Forwards each interaction to the television found among the parent objects, asking it to change
 * channel.
 */
using UnityEngine;

public class MQChangeChannel : MQInteractableBehaviour {
	private MQStateTelevision _television;
	
	protected override void Start () {
		base.Start();

		_television = gameObject.GetComponentInParent<MQStateTelevision> ();
	}
	
	private void Update () {
	}
	
	protected override void OnInteract () {
		_television.ChangeChannel();
	}
}
