// Stand-in for UnityEngine.Events: UnityEvent / UnityEvent<T0> with runtime listeners called in the order added, and the UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public abstract class UnityEventBase
	{
		readonly List<Delegate> _calls = new List<Delegate>();

		internal void AddCall(Delegate call)
		{
			if (call != null) _calls.Add(call);
		}

		// listeners added or removed while invoking take effect from the next Invoke
		internal Delegate[] Calls()
		{
			return _calls.ToArray();
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }

		public void Invoke()
		{
			foreach (Delegate call in Calls()) ((UnityAction)call)();
		}
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
	}
}
