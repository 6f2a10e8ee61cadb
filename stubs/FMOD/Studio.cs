// Stand-in for FMOD Studio's C# API (FMOD 1.x, namespace FMOD.Studio): event and parameter instances that record what they are told; no sound is made.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
	public enum STOP_MODE
	{
		ALLOWFADEOUT,
		IMMEDIATE,
	}

	public enum PLAYBACK_STATE
	{
		PLAYING,
		STOPPED,
		STARTING,
	}

	public class ParameterInstance
	{
		public string name { get; private set; }
		public float value { get; private set; }

		internal ParameterInstance(string name)
		{
			this.name = name;
		}

		public RESULT setValue(float value)
		{
			this.value = value;
			return RESULT.OK;
		}
	}

	public class EventInstance
	{
		private readonly Dictionary<string, ParameterInstance> _parameters = new Dictionary<string, ParameterInstance>();
		private ATTRIBUTES_3D _attributes;
		private Transform _attachedTransform;
		private int _timelinePosition;
		private int _startFrame = -1;

		public string path { get; private set; }
		public PLAYBACK_STATE state { get; private set; }
		public float volume { get; private set; }
		public bool paused { get; internal set; }
		public bool released { get; private set; }
		public int startCount { get; private set; }
		public IEnumerable<ParameterInstance> parameters { get { return _parameters.Values; } }

		public ATTRIBUTES_3D attributes
		{
			get
			{
				if (_attachedTransform != null)
				{
					_attributes = FMODUnity.RuntimeUtils.To3DAttributes(_attachedTransform);
				}
				return _attributes;
			}
		}

		internal EventInstance(string path)
		{
			this.path = path;
			state = PLAYBACK_STATE.STOPPED;
			volume = 1f;
		}

		internal void AttachTo(Transform transform)
		{
			_attachedTransform = transform;
			if (transform != null)
			{
				_attributes = FMODUnity.RuntimeUtils.To3DAttributes(transform);
			}
		}

		public RESULT start()
		{
			_timelinePosition = 0;
			state = PLAYBACK_STATE.PLAYING;
			_startFrame = UnityEngine.Time.frameCount;
			startCount++;
			return RESULT.OK;
		}

		public RESULT stop(STOP_MODE mode)
		{
			// The mode is ignored and the event stops at once, while FMOD with ALLOWFADEOUT
			// reports STOPPING as long as the fade plays.
			state = PLAYBACK_STATE.STOPPED;
			return RESULT.OK;
		}

		public RESULT release()
		{
			// This only flags the instance, which keeps working, while FMOD destroys a released
			// instance once it stops.
			released = true;
			return RESULT.OK;
		}

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			// as FMOD's, a started event is STARTING until the next update (the next frame)
			state = this.state == PLAYBACK_STATE.PLAYING && _startFrame == UnityEngine.Time.frameCount ? PLAYBACK_STATE.STARTING : this.state;
			return RESULT.OK;
		}

		public RESULT getParameter(string name, out ParameterInstance instance)
		{
			// Any name gets a parameter and OK here, while FMOD returns an error for a name the
			// event does not have.
			if (!_parameters.TryGetValue(name, out instance))
			{
				instance = new ParameterInstance(name);
				_parameters.Add(name, instance);
			}
			return RESULT.OK;
		}

		public RESULT setParameterValue(string name, float value)
		{
			ParameterInstance parameter;
			getParameter(name, out parameter);
			return parameter.setValue(value);
		}

		public RESULT getParameterValue(string name, out float value)
		{
			ParameterInstance parameter;
			value = _parameters.TryGetValue(name, out parameter) ? parameter.value : 0f;
			return RESULT.OK;
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
		{
			_attributes = attributes;
			return RESULT.OK;
		}

		public RESULT setVolume(float volume)
		{
			this.volume = volume;
			return RESULT.OK;
		}

		public RESULT getTimelinePosition(out int position)
		{
			position = _timelinePosition;
			return RESULT.OK;
		}

		public RESULT setTimelinePosition(int position)
		{
			_timelinePosition = position < 0 ? 0 : position;
			return RESULT.OK;
		}
	}
}
