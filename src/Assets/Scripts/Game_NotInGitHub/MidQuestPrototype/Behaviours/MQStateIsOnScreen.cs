using System;
using UnityEngine;

public class MQStateIsOnScreen : MQUnseenStateBehaviour<OnScreenState>
{
	/// <summary>
	/// The camera's field of view is divided by this for the test: an object slightly off-screen, within that wider view, will be treated as if it is on screen (1 widens nothing).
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
		// The test runs with a widened view, e.g. a 60 degree field of view with _safeZone 0.5 is
		// tested as 120 degrees.
		_camera.fieldOfView = origFOV / _safeZone;

		// If the test throws, the previous result stands and no state change happens.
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
			// Restored in finally so the camera keeps its real field of view even when the test
			// throws.
			_camera.fieldOfView = origFOV;
		}

		if(_isOnScreen != isVisible)
		{
			_isOnScreen = isVisible;
			activeState = isVisible ? OnScreenState.IsOnScreen : OnScreenState.IsOffScreen;
		}
	}
}
