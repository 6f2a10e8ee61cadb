using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.InteropServices;

///////////////////////////////////////////////////////
///////////////////////////////////////////////////////
/////////          Delegate Event Class         ///////
///////////////////////////////////////////////////////
///////////////////////////////////////////////////////

#region TTEventManager

// Event Class handles its own subscription model.
// Each observer receives a copy of the event.
// Each instance of a class can only subscribe 1 handler each event
// Classes using the event manager should observe multiple different instances of the same event manager.
public abstract class TTBaseEventManager<EVENT_TYPE, DELEGATE_TYPE>
{
	// Actual dictionary of events
	protected Dictionary<EVENT_TYPE, TTEventObserver> _observerByEvent = new Dictionary<EVENT_TYPE, TTEventObserver>();

	// Fast-path for when we are listening to all events..avoids having to copy dictionary
	protected TTEventObserver _allObserver = new TTEventObserver();


	// Register handlers
	public void RegisterObserver(EVENT_TYPE eventVal, DELEGATE_TYPE func, bool persistant = true)
	{
		// An unseen event gets an empty entry created on first registration.
		TTEventObserver eventObs = GetObserverForEvent(eventVal);
		eventObs.AddDelegate(func, persistant);
	}

	public void RegisterObserverFront(EVENT_TYPE eventVal, DELEGATE_TYPE func, bool persistant = true)
	{
		TTEventObserver eventObs = GetObserverForEvent(eventVal);
		eventObs.AddDelegateFront(func, persistant);
	}
	
	public void RegisterAllObserver(DELEGATE_TYPE func, bool persistant = true)
	{
		_allObserver.AddDelegate(func, persistant);
	}
	
	// Remove handlers
	public void RemoveObserver(EVENT_TYPE eventVal, DELEGATE_TYPE func)
	{
		// The handler is also dropped from the all-events list, so one call unregisters both
		// kinds.
		TTEventObserver eventObs = GetObserverForEvent(eventVal);
		eventObs.RemoveDelegate(func);
		
		// just in case!
		_allObserver.RemoveDelegate(func);
	}
	
	public void RemoveAllObserver(DELEGATE_TYPE func)
	{
		_allObserver.RemoveDelegate(func);
	}

	/// <summary>
	/// Lookups create entries, so even asking for the count of an unseen event adds an empty entry
	/// to the dictionary.
	/// </summary>
	public TTEventObserver GetObserverForEvent(EVENT_TYPE eventVal)
	{
		TTEventObserver eventObs;
		_observerByEvent.TryGetValue(eventVal, out eventObs);
		
		// Brand new event
		if(eventObs == null)
		{
			eventObs = new TTEventObserver();
			_observerByEvent.Add(eventVal, eventObs);
		}

		return eventObs;
	}

	public int GetObserverCountForEvent(EVENT_TYPE eventVal)
	{
		TTEventObserver eventObs = GetObserverForEvent(eventVal);
		return eventObs.GetDelegateCount();
	}

	public EVENT_TYPE[] GetEventsWithActiveObservers()
	{
		ArrayList events = new ArrayList();

		foreach(KeyValuePair<EVENT_TYPE, TTEventObserver> kvp in _observerByEvent)
		{
			EVENT_TYPE key = kvp.Key;
			TTEventObserver value = kvp.Value;

			// Get rid of any removed delegates
			value.FlushDelegates();

			// If still has count, let's add these to an arraylist
			if(value.GetDelegateCount() > 0)
			{
				events.Add(key);
			}
		}

		// As a side effect, entries whose owners were destroyed are pruned.
		return (EVENT_TYPE[])events.ToArray(typeof(EVENT_TYPE));
	}

	// Send out notifications
	public abstract void NotifyObserversOfEvent(EVENT_TYPE eventVal);

	// Note, moving TTEventObserver into here as it's now templated to differing delegate types,
	// so can't be it's own class
	public class TTEventObserver
	{
		[StructLayoutAttribute(LayoutKind.Sequential)]
		public struct DelegateInfo
		{
			public WeakReference owner; // WeakReference because we don't want us holding onto the gameobject or wrong objects will be cleaned up
			public DELEGATE_TYPE func;
			public bool persist;

			public DelegateInfo(GameObject owner_, DELEGATE_TYPE func_, bool persist_)
			{
				owner = new WeakReference(owner_);
				func = func_;
				persist = persist_;
			}
		};
		
		// Access via the Get function to do the auto pruning of invalid entries
		List<DelegateInfo> _delegates = new List<DelegateInfo>();
	
		public DelegateInfo[] GetDelegates()
		{
			FlushDelegates();
			return _delegates.ToArray();
		}
		
		public int GetDelegateCount()
		{
			FlushDelegates();
			return _delegates.Count;
		}
		
		public void AddDelegate(DELEGATE_TYPE func, bool persistant)
		{
			// A duplicate is the same owner GameObject plus an equal delegate. Re-adding keeps the
			// original persist flag and position.
			GameObject found = FindGameObjectFromDelegate(func);
			
			for(int i = 0; i < _delegates.Count; ++i)
			{
				DelegateInfo info = _delegates[i];
				
				if( (info.owner.Target != found) || !CompareDelegateType(info.func, func)) 
					continue;
				
				// Already exists, so exit
				return;

			}
			
			// New DelegateInfo
			DelegateInfo newInfo = new DelegateInfo(found, func, persistant);
			
			// Add delegate
			_delegates.Add(newInfo);
		}

		public void AddDelegateFront(DELEGATE_TYPE func, bool persistant)
		{
			GameObject found = FindGameObjectFromDelegate(func);
			
			for(int i = 0; i < _delegates.Count; ++i)
			{
				DelegateInfo info = _delegates[i];
				
				if( (info.owner.Target != found) || !CompareDelegateType(info.func, func)) 
					continue;
				
				// Already exists, so exit
				return;
				
			}
			
			// New DelegateInfo
			DelegateInfo newInfo = new DelegateInfo(found, func, persistant);
			
			// Add delegate (to the front)
			_delegates.Insert(0, newInfo);
		}

		// Why on earth aren't delegate comparisons valid with == and !=?!
		bool CompareDelegateType(DELEGATE_TYPE a, DELEGATE_TYPE b)
		{
			// Default delegate equality compares target and method, so the same method bound to
			// the same instance matches.
			return EqualityComparer<DELEGATE_TYPE>.Default.Equals( a, b );
		}

		public void RemoveDelegate(DELEGATE_TYPE func)
		{
			GameObject found = FindGameObjectFromDelegate(func);
			
			for(int i = 0; i < _delegates.Count; ++i)
			{
				DelegateInfo info = _delegates[i];
				// With no owner found, a match is by delegate alone, regardless of owner.
				if((info.owner.Target != found && found != null)|| !CompareDelegateType(info.func, func)) 
					continue;

				// Found it!
				_delegates.Remove(info);
				// Step back because removal shifted the next entry into this index.
				--i;
			}
		}
		
		// Remove any lingering invalid entries
		public void FlushDelegates()
		{
			GameObject go = null;
			for(int i = 0; i < _delegates.Count; ++i)
			{
				DelegateInfo info = _delegates[i];
				go = (GameObject)info.owner.Target;
				// Destroyed GameObjects compare equal to null through Unity's overload, so their
				// entries are removed here.
				if(go == null)
				{
					_delegates.Remove(info);
					--i;
				}
			}
		}

		// Find gameobject from delegate
		static GameObject FindGameObjectFromDelegate(DELEGATE_TYPE func)
		{
			// DELEGATE_TYPE must be a delegate type, or this cast throws.
			Delegate del = (Delegate)(object)func;
			var target = del.Target;
			// Static methods have no target and fall through to the error below. The resulting
			// null owner makes every notify loop skip them.
			Type ty = target != null ? target.GetType() : typeof(object);
			
			// If it's a Mono Behavior, get the gameobject reference
			if(ty.IsSubclassOf(typeof(MonoBehaviour)))
			{
				MonoBehaviour mono = (MonoBehaviour)target;
				// Unity's null check: a destroyed behaviour throws here.
				if(mono == null)
					throw new Exception("Unable to find MonoBehaviour from delegate");
				
				return mono.gameObject;
			}
			// Or if it's an interface, grab that
			else if(ty.GetInterfaces().Contains(typeof(TTIObserver)))
			{
				// Targets that are not behaviours name their owning GameObject through
				// TTIObserver.
				TTIObserver observer = (TTIObserver)target;
				return observer.GetObserverOwnerGameObject();
			}
			
			Debug.LogError("DerivedTarget of observer object must be either a MonoBehaviour or TTIObserver");
			return null;
		}
	}
}

#endregion
