using UnityEngine;

public class PhoneHeldMovement : MonoBehaviour {
	Vector3 _pos;
	Vector3 _rot;
	TTMoveScript _mover;
	TTMouseLook _mouseLook;
	Vector2 _moveVal = Vector2.zero;

	// Use this for initialization
	void Start () 
	{
		_mover = TTMoveScript.instance;
		MQGameManager.RegisterObserver (MQGameManager.Event.Paused, GamePaused);
		MQGameManager.RegisterObserver (MQGameManager.Event.Resumed, GameResumed);
		_mouseLook = TTMouseLook.instance;
	}

	// Update is called once per frame
	void Update () 
	{
		if (MQGameManager.instance.isGamePaused)
			return;
		
		//update input
		Vector2 moveVal = MQGameManager.instance.controls.lookInputRaw;

		//accumulate the look value
		_moveVal += moveVal;

		//clamp the phone rotations
		_moveVal.x = Mathf.Clamp (_moveVal.x, -50, 50);
		_moveVal.y = Mathf.Clamp (_moveVal.y, -50, 50);
		
		//bring it back to zero if there is no input along an axis
		if (!Mathf.Approximately (moveVal.x, 0))
			_moveVal.x *= 0.99f;
		else
			_moveVal.x *= 0.75f;
		
		if (!Mathf.Approximately (moveVal.y, 0))
			_moveVal.y *= 0.99f;
		else
			_moveVal.y *= 0.75f;
		
		//create the phone's slight movements (x and y axis according to the look direction)
		//scale the bob y values to match the phone (bob y goes between 0.008)
		float bobY = _mover.bobY * 0.25f;
		_pos.Set (_moveVal.x * 0.004f, (_moveVal.y * 0.004f) + bobY, 0);
		_rot.Set (0, 270 + (_moveVal.x * 1.1f), 0 + (_moveVal.y * 1.1f));
		
		//only adjust the phone's rotation and position if the player is free to look around
		if (_mouseLook.enabled && !_mouseLook.controlledExternally)
		{
			transform.localPosition = _pos;
			transform.localRotation = Quaternion.Euler (_rot);
		}
	}

	void GamePaused(MQGameManager.Event eventType)
	{
		enabled = false;
	}

	void GameResumed(MQGameManager.Event eventType)
	{
		enabled = true;
	}
}
