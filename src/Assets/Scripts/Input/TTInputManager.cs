/*
 * Routes per-frame presses and releases of InControl PlayerActions to registered callbacks.
 * AddAction wraps each PlayerAction in an Action indexed by its name, and Register,
 * RegisterPersistant and Remove look that action up and add or drop a callback in the press or
 * release event manager. Each Update collects the actions that have active observers in either
 * manager, skips disabled ones, and notifies press observers on WasPressed or release observers on
 * WasReleased. Enabled flags can be snapshotted and restored by name, and OnGUI optionally draws a
 * debug list of observed actions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using InControl;

public class TTInputManager : MonoBehaviour
{
	/// <summary>
	/// Assigned only in Awake; the static helpers dereference it, so calling them before this
	/// component's Awake throws a NullReferenceException.
	/// </summary>
	static TTInputManager _instance;

	public class Action
	{
		public Action(string name, PlayerAction inputAction, bool enabled)
		{
			_name = name;
			_inputAction = inputAction;
			_enabled = enabled;
		}
		
		string _name;
		public string name
		{
			get { return _name; }
		}

		PlayerAction _inputAction;
		public PlayerAction inputAction
		{
			get { return _inputAction; }
		}
		
		bool _enabled	= true;
		public bool enabled
		{
			set { _enabled = value; }
			get { return _enabled; }
		}
	}

	public enum State
	{
		Pressed,
		Released
	}
	
	/// <summary>
	/// The list keeps insertion order for the enable and snapshot loops, and the dictionary serves
	/// name lookups, so action names must be unique because Dictionary.Add throws on a duplicate
	/// key.
	/// </summary>
	List<Action> _actions									= new List<Action>();
	Dictionary<string, Action> _actionsByName				= new Dictionary<string, Action>();

	TTConsumableEventManager<Action> _pressObserverManager	= new TTConsumableEventManager<Action>();
	TTConsumableEventManager<Action> _releaseObserverManager= new TTConsumableEventManager<Action>();

	public bool _showGUI;
	
	// ---------------------------------------------------------------------

	public static TTInputManager instance
	{
		get { return _instance; }
	}
	
	// Per-frame registering takes priority over any persistant observers, also notification order is reversed from registering (stack-like)
	public static void Register(string action, System.Func<Action, bool> func, State state = State.Pressed)
	{
		TTInputManager.instance.RegisterActionObserver(action, func, state, false);
	}

	public static void RegisterPersistant(string action, System.Func<Action, bool> func, State state = State.Pressed)
	{
		TTInputManager.instance.RegisterActionObserver(action, func, state, true);
	}

	public static void Remove(string action, System.Func<Action, bool> func)
	{
		TTInputManager.instance.RemoveActionObserver(action, func);
	}

	// ---------------------------------------------------------------------

	void Awake()
	{
		_instance	= this;
	}

	// ---------------------------------------------------------------------
	
	void Update()
	{
		Action[] unionPressEvents	= _pressObserverManager.GetEventsWithActiveObservers();
		Action[] unionReleaseEvents	= _releaseObserverManager.GetEventsWithActiveObservers();

		// Union drops duplicates, so an action with both press and release observers is visited
		// once per frame.
		Action[] availableActions	= unionPressEvents.Union(unionReleaseEvents).ToArray();

		foreach( Action action in availableActions )
		{
			if (action.enabled == false)
			{
				continue;
			}
			
			// The press and release checks are chained with else, so in a frame where both
			// WasPressed and WasReleased are true, only press observers are notified.
			PlayerAction inputAction	= action.inputAction;
			
			// Handle press actions

			if (inputAction.WasPressed)
			{
				if (unionPressEvents.Contains(action) == true)
				{
					_pressObserverManager.NotifyObserversOfEvent(action);
				}
			}

			// Handle release actions

			else if (inputAction.WasReleased)
			{
				if (unionReleaseEvents.Contains(action) == true)
				{
					_releaseObserverManager.NotifyObserversOfEvent(action);
				}
			}
		}
	}
	
	// ---------------------------------------------------------------------
	
	public void AddAction(PlayerAction inputAction, bool enabled = true)
	{
		Action newAction	= new Action(inputAction.Name, inputAction, enabled);
		_actions.Add(newAction);
		_actionsByName.Add(newAction.name, newAction);
	}

	public void EnableAllActions(bool enabled)
	{
		for(int i = 0; i < _actions.Count; ++i)
		{
			_actions[i].enabled	= enabled;		
		}
	}

	public Dictionary<string, bool> SnapshotActionsState()
	{
		Dictionary<string, bool> snapshot	= new Dictionary<string, bool>();

		for(int i = 0; i < _actions.Count; ++i)
		{
			// Keys cannot collide here because AddAction already enforced unique names through
			// _actionsByName.
			snapshot.Add(_actions[i].name, _actions[i].enabled);
		}
		
		return snapshot;
	}

	public void RestoreActionsState(Dictionary<string, bool> snapshot)
	{
		// Restoring goes through EnableAction, so snapshot names with no matching action are
		// skipped without error.
		foreach (var action in snapshot)
		{
			EnableAction(action.Key, action.Value);
		}
	}

	// "Press", "Move", etc.
	public void EnableAction(string name, bool enabled)
	{
		Action action	= FindInputActionByName(name);

		if (action != null)
		{
			action.enabled	= enabled;			
		}
	}

	// ---------------------------------------------------------------------

	void RegisterActionObserver(string name, System.Func<Action, bool> func, State state, bool persistant)
	{
		Action action			= FindInputActionByName(name);

		if (action == null)
		{
			// An unknown name only logs; no observer is stored, so that callback will never fire.
			Debug.LogError("Tried to register a delegate for unrecognised action: " + name);
			return;
		}

		if (state == State.Pressed)
		{
			_pressObserverManager.RegisterObserverFront(action, func, persistant);
		}
		else if (state == State.Released)
		{
			_releaseObserverManager.RegisterObserverFront(action, func, persistant);
		}
	}

	void RemoveActionObserver(string name, System.Func<Action, bool> func)
	{
		Action action = FindInputActionByName(name);

		if (action == null)
		{
			return;
		}

		// No state is passed in, so the callback is removed from both the press and release
		// managers.
		_pressObserverManager.RemoveObserver(action, func);
		_releaseObserverManager.RemoveObserver(action, func);
	}

	Action FindInputActionByName(string name)
	{
		Action foundAction;
		// TryGetValue leaves foundAction null when the name is missing, and every caller checks
		// for that null.
		_actionsByName.TryGetValue(name, out foundAction);
		
		return foundAction;
	}

	// ---------------------------------------------------------------------

	void OnGUI()
	{
		if (_showGUI == false)
		{
			return;
		}
		
		float buttonWidth		= 120;
		float buttonHeight		= 20;
		
		float titleHeight		= 25;
		
		float horizontalPading	= 20;
		float verticalPadding	= 10;
		
		float verticalButtonMargin	= 10;
		
		Action[] availableActions	= _pressObserverManager.GetEventsWithActiveObservers().Union(_releaseObserverManager.GetEventsWithActiveObservers()).ToArray();
		int allButtonsCount			= availableActions.Length;
		
		float boxWidth				= horizontalPading * 2 + buttonWidth;
		// The extra 10 pads the bottom of the box. With three actions: 20 + 25 + 60 + 20 + 10 =
		// 135. With none, the margin term is -10 and the height is 45, which leaves room for the
		// single "None" button.
		float boxHeight				= verticalPadding * 2 + titleHeight + (buttonHeight * allButtonsCount) + (verticalButtonMargin * (allButtonsCount - 1)) + 10;
		
		GUI.Box(new Rect(10, 10, boxWidth, boxHeight), "Available Actions");

		// With the sizes above: 160 / 2 - 60 + 10 = 30 in screen space. The box starts at x = 10,
		// so the button sits 20 pixels inside its left edge.
		float buttonXPos			= boxWidth / 2 - buttonWidth / 2 + horizontalPading / 2;
		float buttonYPos			= verticalPadding + titleHeight;
		
		if (allButtonsCount == 0)
		{
			GUI.Button(new Rect(buttonXPos, buttonYPos, buttonWidth, buttonHeight), "None");
		}

		foreach (Action action in availableActions)
		{
			int numPress	= _pressObserverManager.GetObserverCountForEvent(action);
			int numRelease	= _releaseObserverManager.GetObserverCountForEvent(action);

			string debugText = "(";
			if (action.enabled)
			{
				// The label shows the press and release observer counts, e.g. "Jump (2, 0)" for
				// two press observers and no release observers.
				debugText += "" + numPress + ", " + numRelease;
			}
			else
			{
				debugText += "disabled";
			}

			debugText += ")";

			GUI.Button(new Rect(buttonXPos, buttonYPos, buttonWidth, buttonHeight), action.name + " " + debugText);

			buttonYPos		+= buttonHeight + verticalButtonMargin;
		}
	}

	// ---------------------------------------------------------------------
}
