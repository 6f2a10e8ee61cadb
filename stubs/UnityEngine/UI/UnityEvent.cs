// Stand-in for UnityEngine.Events: UnityEvent / UnityEvent<T0> with runtime listeners called in the order added, and the UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		readonly List<Delegate> _calls = new List<Delegate>();

		internal void AddCall(Delegate call)
		{
			if (call != null) _calls.Add(call);
		}

		internal void RemoveCall(Delegate call)
		{
			_calls.RemoveAll(c => c.Equals(call));
		}

		// listeners added or removed while invoking take effect from the next Invoke
		internal Delegate[] Calls()
		{
			return _calls.ToArray();
		}

		public void RemoveAllListeners()
		{
			_calls.Clear();
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			foreach (Delegate call in Calls()) ((UnityAction)call)();
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in Calls()) ((UnityAction<T0>)call)(arg0);
		}
	}
}
