using UnityEngine;

// Counts time while Incrementing (up to limit, then AtLimit) or Decrementing (down to resetValue);
// Reset puts the count back to resetValue.
public class TTTimer : TTStateMachineBehaviour<TimerState>
{
	public float limit				= 1f;
	public float resetValue;

	float _value;

	protected override void OnStart()
	{
		_value	= resetValue;
	}

	void Reset_EnterState()
	{
		_value	= resetValue;
	}

	void Incrementing_Update()
	{
		_value	+= Time.deltaTime;

		if (_value >= limit)
		{
			_value	= limit;
			activeState	= TimerState.AtLimit;
		}
	}

	void Decrementing_Update()
	{
		_value	= Mathf.Max(resetValue, _value - Time.deltaTime);
	}

	protected virtual void AtLimit_EnterState()
	{
	}
}
