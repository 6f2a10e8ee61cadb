/*
 * Game clock. MQTime stores a day count plus time of day and converts to and from DateTime, with
 * Day 1 meaning 0001-01-01. MQGlobalTime advances that time every FixedUpdate by the fixed step
 * times _timeScale and sends Tick. SkipToTime runs the clock fast up to a cap; reaching the cap
 * snaps the time to it, stops or resets the speed, and sends HasHitTargetTime.
 */
using UnityEngine;
using System;

[Serializable]
public struct MQTime
{
	public int Day;    //eg a story event on day 6, so this is integer
	public int Hour;
	public int Minute;
	public int Second;
	public int Millisecond;

	/// <summary>
	/// With no argument the default DateTime gives Day 1 at 00:00:00.000. A plain new MQTime()
	/// skips this constructor and leaves Day at 0.
	/// </summary>
	public MQTime(DateTime time = default(DateTime))
	{
		Day = 1;
		Hour = 0;
		Minute = 0;
		Second = 0;
		Millisecond = 0;

		Set (time);
	}

	public void Set(DateTime time)
	{
		// Counts whole days since DateTime.MinValue. For example, 0001-01-06 14:30 is 5 days
		// later, so Day is 6.
		Day = (time - DateTime.MinValue).Days + 1;
		Hour = time.Hour;
		Minute = time.Minute;
		Second = time.Second;
		Millisecond = time.Millisecond;
	}

	public void Set(MQTime time)
	{
		Day = time.Day;
		Hour = time.Hour;
		Minute = time.Minute;
		Second = time.Second;
		Millisecond = time.Millisecond;
	}

	public DateTime GetTime()
	{
		// Treats Day 0 from a zeroed struct as day 1, and writes that back to this copy.
		if (Day == 0)
		{
			Day = 1;
		}

		// The inverse of Set: Day 6 adds 5 days to 0001-01-01.
		return new DateTime(1, 1, 1, Hour, Minute, Second, Millisecond).AddDays(Day - 1);
	}

	public override string ToString()
	{
		return string.Format("Day {0}, {1:00}:{2:00}:{3:00}", Day, Hour, Minute, Second);
	}
}

public class MQGlobalTime : MonoBehaviour
{
	public enum GlobalTimeEvent
	{
		Tick,
		HasHitTargetTime
	}

	public static MQTime GlobalTime { get { return instance._globalTime; } }

	[SerializeField]
	private MQTime _globalTime = new MQTime();
	/// <summary>
	/// Game milliseconds per real millisecond; at the default of 100, one real second moves the
	/// clock 100 seconds.
	/// </summary>
	public float _timeScale;
	public float _defaultTimeScale = 100.0f;
	public float _defaultTimeSkipSpeed = 10000.0f;


	TTEventManager<GlobalTimeEvent> _eventManager = new TTEventManager<GlobalTimeEvent> ();
	private MQTime _timeCap;
	private bool _stopTimeOnCap = true;
	private bool _skipTime;
	private bool _pauseTime;

	private static MQGlobalTime _instance;

	void Awake()
	{
		_instance = this;
	}

	public static MQGlobalTime instance
	{
		get
		{
			return _instance;
		}
	}

	public static void RegisterObserver(GlobalTimeEvent timeEvent, Action<GlobalTimeEvent> func)
	{
		instance._eventManager.RegisterObserver (timeEvent, func);
	}

	public static void RemoveObserver(GlobalTimeEvent timeEvent, Action<GlobalTimeEvent> func)
	{
		instance._eventManager.RemoveObserver (timeEvent, func);
	}

	public static void RemoveAllObserver(Action<GlobalTimeEvent> func)
	{
		instance._eventManager.RemoveAllObserver (func);
	}

	public void StopTime()
	{
		_pauseTime = true;
	}

	public void ResumeTime()
	{
		// Keeps the current speed unless it is zero, which happens after SetTimeScale(0).
		if (_timeScale <= 0.0f)
		{
			_timeScale = _defaultTimeScale;
		}

		_pauseTime = false;
	}

	public void SetTimeScale(float scale)
	{
		// A zero or negative scale clamps to 0 and also pauses.
		_timeScale = Mathf.Max (0, scale);
		_pauseTime = scale <= 0;
		UpdateClocks ();
	}

	/// <summary>
	/// Targets earlier than the current time are rejected. A timeScale of 0 or less uses
	/// _defaultTimeSkipSpeed.
	/// </summary>
	public void SkipToTime(MQTime time, bool stopOnCompletion, float timeScale = -1)
	{
		if (time.GetTime () < _globalTime.GetTime ())
		{
			Debug.LogWarning ("Tried time skipping backwards! No time skip will happen.");
			return;
		}

		if (timeScale <= 0.0f)
		{
			timeScale = _defaultTimeSkipSpeed;
		}

		_pauseTime = false;
		_timeScale = timeScale;
		_stopTimeOnCap = stopOnCompletion;
		_timeCap = time;
		_skipTime = true;
	}

	void FixedUpdate()
	{
		if (Application.isPlaying)
		{
			if (!_pauseTime)
			{
				if (!HasClockHitLimit ())
				{
					UpdateClocks ();

					//DateTime resolution is in ticks - 1ms = 10,000 ticks. Can't add fractional ms, so scale up, update, scale back
					float deltaTimeMs = Time.fixedDeltaTime * 1000.0f;
					DateTime time = _globalTime.GetTime();
					_globalTime.Set(time.AddMilliseconds(deltaTimeMs * _timeScale));
				}
			}
		}
	}

	void UpdateClocks()
	{
		_eventManager.NotifyObserversOfEvent (GlobalTimeEvent.Tick);
	}

	public void SetTime(MQTime time)
	{
		_globalTime = time;
		UpdateClocks ();
	}

	/// <summary>
	/// Checked before each advance. An overshooting step is pulled back to the cap, and
	/// SetTimeScale sends a Tick before HasHitTargetTime.
	/// </summary>
	public bool HasClockHitLimit()
	{
		if (!_skipTime)
		{
			return false;
		}

		DateTime time = _globalTime.GetTime();
		DateTime timeCap = _timeCap.GetTime ();
		if (time >= timeCap)
		{
			_globalTime.Set (_timeCap);
			_skipTime = false;
			SetTimeScale(_stopTimeOnCap ? 0.0f : _defaultTimeScale);
			_eventManager.NotifyObserversOfEvent (GlobalTimeEvent.HasHitTargetTime);
			return true;
		}

		return false;
	}
}
