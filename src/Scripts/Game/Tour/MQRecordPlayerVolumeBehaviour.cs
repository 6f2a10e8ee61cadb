/*
 * Each interaction starts this control's rotate action and toggles the parent record player
 * between on and off.
 */
using UnityEngine;

public class MQRecordPlayerVolumeBehaviour : MQInteractableBehaviour {

	private MQTransformActionRotate _rotate;
	private MQRecordPlayerBehaviour _player;

	protected override void Start () {

		_rotate = GetComponent<MQTransformActionRotate> ();
		_player = GetComponentInParent<MQRecordPlayerBehaviour> ();
		
		base.Start ();
	}

	protected override void OnInteract () {
		_rotate.StartAction ();
		_player.playerOn = !_player.playerOn;
	}
}
