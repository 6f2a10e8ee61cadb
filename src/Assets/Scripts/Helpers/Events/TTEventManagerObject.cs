/*
 * Events carry a payload, so they must be raised through the two-argument NotifyObserversOfEvent.
 * It calls all-event observers and then this event's observers with obj, skipping handlers whose
 * owner is gone and removing non-persistent ones after they run.
 */
using System;
using System.Linq;
using UnityEngine;

public class TTEventManagerObject<EVENT_TYPE, OBJECT_TYPE> : TTBaseEventManager<EVENT_TYPE, System.Action<OBJECT_TYPE>>
{
	// THROW an EXCEPTION

	public override void NotifyObserversOfEvent(EVENT_TYPE eventVal)
	{
		// The one-argument form has no payload to pass, so it always throws.
		throw new System.Exception("TTEventManagerObject does not support NotifyObserversOfEvent(value). Please use NotifyObserversOfEvent(value, object)");
	}

	public void NotifyObserversOfEvent(EVENT_TYPE eventVal, OBJECT_TYPE obj)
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
			info.func.Invoke(obj);
			
			// Remove delegate after invoking if we're not persistent
			if(!info.persist)
				RemoveObserver(eventVal, info.func);
		}
	}
}
