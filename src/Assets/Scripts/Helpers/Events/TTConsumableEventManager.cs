/*
 * Dispatches an event to bool-returning handlers, all-event observers first, skipping handlers
 * whose owner is gone, removing non-persistent ones after they run, and stopping at the first that
 * returns true.
 */
using System;
using System.Linq;
using UnityEngine;

public class TTConsumableEventManager<EVENT_TYPE> : TTBaseEventManager<EVENT_TYPE, System.Func<EVENT_TYPE, bool>>
{
	// Send out notifications
	public override void NotifyObserversOfEvent(EVENT_TYPE eventVal)
	{
		TTEventObserver eventObs = GetObserverForEvent(eventVal);
		TTEventObserver.DelegateInfo[] dels = eventObs.GetDelegates();
		
		TTEventObserver.DelegateInfo[] allDels = _allObserver.GetDelegates();
		
		dels = allDels.Concat(dels).ToArray();
		
		for(int i = 0; i < dels.Length; ++i)
		{
			TTEventObserver.DelegateInfo info = dels[i];
			GameObject owner = (GameObject)info.owner.Target;
			if(owner == null)
				continue;
			
			// Invoke delegate (may re-add listeners)
			bool success = info.func.Invoke(eventVal);
			
			// Remove delegate after invoking if we're not persistent
			if(!info.persist)
				RemoveObserver(eventVal, info.func);
			
			// A true return consumes the event: later handlers are not called and keep their
			// one-shot registrations.
			if(success)
				break;
		}
	}
}
