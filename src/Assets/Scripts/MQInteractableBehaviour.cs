using UnityEngine;

// Base of the objects the player uses with "Interact" while they are in reach (the record player's parts,
// the television's channel knob). Its object is found by MQInReach through its MQHoverableBehaviour.
[RequireComponent(typeof(MQHoverableBehaviour))]
public abstract class MQInteractableBehaviour : MonoBehaviour
{
	private MQInReach _inReach;

	protected virtual void Start()
	{
		_inReach = MQInReach.instance;

		if (_inReach != null)
		{
			_inReach.RegisterAllObserver(InReachDelegate, true);
			InReachDelegate(_inReach.activeState);
		}
	}

	protected virtual void OnEnable()
	{
		if (_inReach != null)
		{
			_inReach.RegisterAllObserver(InReachDelegate, true);
			InReachDelegate(_inReach.activeState);
		}
	}

	protected virtual void OnDisable()
	{
		if (_inReach != null)
		{
			_inReach.RemoveAllObserver(InReachDelegate);

			if (TTInputManager.instance != null)
			{
				TTInputManager.Remove("Interact", Interact);
			}
		}
	}

	protected void InReachDelegate(InReachState state)
	{
		if (_inReach.objectInReach == gameObject)
		{
			TTInputManager.RegisterPersistant("Interact", Interact, TTInputManager.State.Pressed);
		}
		else
		{
			TTInputManager.Remove("Interact", Interact);
		}
	}

	public bool Interact(TTInputManager.Action action)
	{
		OnInteract();

		return false;
	}

	protected abstract void OnInteract();
}
