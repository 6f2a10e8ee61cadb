using System;
using UnityEngine;

public class MQStateIsOnScreen : MQUnseenStateBehaviour<OnScreenState>
{
	/// <summary>
	/// If an object is within the specified percentage (measured in terms of the camera's field of view) off-screen, it will be treated as if it is on screen.
	/// </summary>
	[Range(0.01f, 1.0f)]
	public float _safeZone = 1f;

	private bool _isOnScreen = false;

	// Run isVisible test, toggling State.
	void All_Update()
	{
		if(activeState == OnScreenState.StateOff)
		{
			return;
		}

		float origFOV = _camera.fieldOfView;
		_camera.fieldOfView = origFOV * _safeZone;

		bool isVisible = _isOnScreen;
		try
		{
			isVisible = IsObjectInCameraView();
		}
		catch (Exception e)
		{
			Debug.LogException(e, this);
		}
		finally
		{
			_camera.fieldOfView = origFOV;
		}

		if(_isOnScreen != isVisible)
		{
			_isOnScreen = isVisible;
			activeState = isVisible ? OnScreenState.IsOnScreen : OnScreenState.IsOffScreen;
		}
	}
}
