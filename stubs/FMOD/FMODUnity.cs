// Stand-in for FMOD Studio's Unity integration (FMOD 1.x, namespace FMODUnity): RuntimeManager, RuntimeUtils, EventRef and StudioEventEmitter; instances are kept for tests to inspect.
using System;
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
	[AttributeUsage(AttributeTargets.Field)]
	public class EventRefAttribute : Attribute
	{
	}

	public static class RuntimeManager
	{
		private static readonly List<EventInstance> _instances = new List<EventInstance>();

		public static IList<EventInstance> instances { get { return _instances; } }

		public static void ResetWorld()
		{
			_instances.Clear();
		}

		/// <summary>
		/// Any path gives an instance here, while FMOD's RuntimeManager throws
		/// EventNotFoundException for a path that names no event.
		/// </summary>
		public static EventInstance CreateInstance(string path)
		{
			var instance = new EventInstance(path);
			_instances.Add(instance);
			return instance;
		}

		/// <summary>
		/// The rigidbody is ignored here, while FMOD's uses its velocity in the 3D attributes.
		/// </summary>
		public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
		{
			instance.AttachTo(transform);
		}

		public static void PauseAllEvents(bool paused)
		{
			foreach (var instance in _instances)
			{
				if (instance.released && instance.state == PLAYBACK_STATE.STOPPED)
				{
					continue;
				}
				instance.paused = paused;
			}
		}
	}

	public static class RuntimeUtils
	{
		public static ATTRIBUTES_3D To3DAttributes(GameObject go)
		{
			return To3DAttributes(go.transform);
		}

		public static ATTRIBUTES_3D To3DAttributes(Transform transform)
		{
			var attributes = new ATTRIBUTES_3D();
			attributes.position = ToVector(transform.position);
			attributes.forward = ToVector(transform.forward);
			attributes.up = ToVector(transform.up);
			return attributes;
		}

		public static ATTRIBUTES_3D To3DAttributes(Vector3 position)
		{
			var attributes = new ATTRIBUTES_3D();
			attributes.position = ToVector(position);
			attributes.forward = ToVector(Vector3.forward);
			attributes.up = ToVector(Vector3.up);
			return attributes;
		}

		private static VECTOR ToVector(Vector3 v)
		{
			var vector = new VECTOR();
			vector.x = v.x;
			vector.y = v.y;
			vector.z = v.z;
			return vector;
		}
	}

	public class StudioEventEmitter : MonoBehaviour
	{
		public string Event = "";

		private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
		private EventInstance _instance;

		public void Play()
		{
			if (string.IsNullOrEmpty(Event))
			{
				return;
			}
			if (_instance == null)
			{
				_instance = RuntimeManager.CreateInstance(Event);
				RuntimeManager.AttachInstanceToGameObject(_instance, transform, GetComponent<Rigidbody>());
			}
			foreach (var parameter in _parameters)
			{
				_instance.setParameterValue(parameter.Key, parameter.Value);
			}
			_instance.start();
		}

		/// <summary>
		/// The value is kept and applied again on each Play, while FMOD's emitter sends it only to
		/// an instance that already exists.
		/// </summary>
		public void SetParameter(string name, float value)
		{
			_parameters[name] = value;
			if (_instance != null)
			{
				_instance.setParameterValue(name, value);
			}
		}
	}
}
