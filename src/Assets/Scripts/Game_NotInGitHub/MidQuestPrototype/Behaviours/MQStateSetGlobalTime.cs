using UnityEngine;

// Set the global time using this object.

[TTStateMachineLiveEditor(false)]
public class MQStateSetGlobalTime : TTStateMachineBehaviour<MQStateSetGlobalTime_State>
{
	private MQGlobalTime _globalTime;

	public MQTime _targetTime;

	public float _transitionSpeed;

	public bool _stopTimeAtTarget = true;

	protected override void OnStart()
	{
		// Cached once, so MQGlobalTime.instance must exist before this OnStart runs.
		_globalTime = MQGlobalTime.instance;
		// A zero or negative speed falls back to the global default time scale, so a speed left at
		// 0 still moves the clock.
		if (_transitionSpeed <= 0.0f) 
		{
			_transitionSpeed = MQGlobalTime.instance._defaultTimeScale;
		}
	}

	void All_Update()
	{
	}

	//---------------------------------------------------------
	// Started

	// Set the system clock ticking faster/slower
	void Started_EnterState()
	{
		_globalTime.SkipToTime(_targetTime, _stopTimeAtTarget, _transitionSpeed);
	}

	void Started_ExitState()
	{
	}

	// Poll the system clock, and change state when we've hit the limit
	void Started_Update()
	{
		// We've got to our required time, so finish.
		if (_globalTime.HasClockHitLimit())
		{
			// The state stays Started, polled every frame, until the clock reports its limit.
			activeState = MQStateSetGlobalTime_State.Finished;
		}
	}

	//---------------------------------------------------------
	// Finished

	void Finished_EnterState()
	{
	}

	void Finished_ExitState()
	{
	}

	void Finished_Update()
	{
	}
}
