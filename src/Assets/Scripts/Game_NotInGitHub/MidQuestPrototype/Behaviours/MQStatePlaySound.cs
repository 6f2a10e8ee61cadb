/*
 * Holds a PlaySoundState; entering Play runs an empty handler.
 */
using UnityEngine;

public class MQStatePlaySound : MQUnseenStateBehaviour<PlaySoundState>
{
	public bool _resetStateAfterPlay = true;

	void Play_EnterState()
	{
	}
}
