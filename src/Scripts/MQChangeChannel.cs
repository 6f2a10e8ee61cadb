using UnityEngine;

public class MQChangeChannel : MQInteractableBehaviour {
	private MQStateTelevision _script;
	
	protected override void Start () {
		base.Start();

		_script = gameObject.GetComponentInParent<MQStateTelevision> ();
	}
	
	private void Update () {
	}
	
	protected override void OnInteract () {
		_script.ChangeChannel();
	}
}
