using System;
using System.Linq;
using UnityEngine;

///////////////////////////////////////////////////////
///////////////////////////////////////////////////////
/////////      Basic Event Manager, no data     ///////
/////////           passed when triggered       ///////
///////////////////////////////////////////////////////
///////////////////////////////////////////////////////

public class TTEventManager<EVENT_TYPE> : TTBaseEventManager<EVENT_TYPE, System.Action<EVENT_TYPE>>
{
	// Send out notifications
	public override void NotifyObserversOfEvent(EVENT_TYPE eventVal)
	{
		TTEventObserver eventObs = GetObserverForEvent(eventVal);
		TTEventObserver.DelegateInfo[] dels = eventObs.GetDelegates();
		
		TTEventObserver.DelegateInfo[] allDels = _allObserver.GetDelegates();
		
		// This is an array snapshot, so handlers added during invocation don't run until the next
		// notify. Observers of all events go first.
		dels = allDels.Concat(dels).ToArray();
		
		for(int i = 0; i < dels.Length; ++i)
		{
			TTEventObserver.DelegateInfo info = dels[i];
			GameObject owner = (GameObject)info.owner.Target;
			// Unity's null check treats destroyed GameObjects as null, so handlers whose owner is
			// gone are skipped.
			if(owner == null)
				continue;
			
			// Invoke delegate (may re-add listeners)
			info.func.Invoke(eventVal);

			// Remove delegate after invoking if we're not persistent
			if(!info.persist)
				RemoveObserver(eventVal, info.func);
		}
	}
}
