/*
 * Each interaction starts the knob's rotation action, sets the speed to SeventyEight, and passes
 * that speed to the record player found among the parent objects.
 */
using UnityEngine;

public class MQRecordPlayerSpeedBehaviour : MQInteractableBehaviour {

	private PlaybackSpeed _speed;
	private MQRecordPlayerBehaviour _player;
	private MQTransformActionMultiPointRotate _rotator;

	#region Accessors
	public PlaybackSpeed speed {
		get { return _speed; }
		set { _speed = value; }
	}
	#endregion

	protected override void Start () {
        base.Start ();

		_rotator = GetComponent<MQTransformActionMultiPointRotate> ();
		_player = GetComponentInParent<MQRecordPlayerBehaviour> ();
	}

	protected override void OnInteract () {
		_rotator.StartAction ();
		_speed = PlaybackSpeed.SeventyEight;

		_player.updateSpeed(speed);
	}
}
