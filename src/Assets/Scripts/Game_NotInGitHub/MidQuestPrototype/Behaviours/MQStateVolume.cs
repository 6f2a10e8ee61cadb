using UnityEngine;

public class MQStateVolume : MQUnseenStateBehaviour<VolumeState>
{
	/// <summary>
	/// Volume to set when Off.
	/// </summary>
	public float _volume = 1.0f;

	//-------------------------------------------
	// Off

	void Off_EnterState()
	{
	}

	//-------------------------------------------
	// On

	void On_EnterState()
	{
	}
}
