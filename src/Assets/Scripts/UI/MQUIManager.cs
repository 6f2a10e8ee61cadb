/*
 * Runs the menu system: a stack of menu ids, each mapped to an MQUIMenu from the inspector, with
 * at most one menu on the menu canvas at a time. Displaying, pushing or popping all end in
 * SetActiveMenu. It turns GUI mode on when a known menu is shown and off otherwise: cursor, player
 * control, mouse lock and game pause. It also moves the current menu between the menu canvas and a
 * hidden holder, and refreshes the select and back guides. The Pause input toggles the "PauseMenu"
 * id and pauses or resumes FMOD events.
 */
using System.Collections.Generic;
using FMODUnity;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MQUIManager : MonoBehaviour {
	
	[Header("Canvas")]
	[SerializeField] private Canvas _menuCanvas;
	[SerializeField] private Canvas _hudCanvas;

	[Header("Subtitles")]
	[SerializeField] private Canvas _subtitleCanvas;
	[SerializeField] private Text _subtitleText;
	public Text subtitleText { get { return _subtitleText; } }

	[Header("Control Guide")]
	[SerializeField] private Text _selectButtonGuide;
	[SerializeField] private Text _backButtonGuide;

	[Header("Other")]
	[SerializeField] private InControlInputModule _inputModule;
	public InControlInputModule inputModule { get { return _inputModule; } }
	

	[Header("Screens")]
	[SerializeField] private MQUIMenu[] _menus = new MQUIMenu[0];
	/// <summary>
	/// The top of the stack is the menu on screen; an empty stack means no menu.
	/// </summary>
	private Stack<string> _menuStack = new Stack<string>();
	private string _currentMenuID;
	public string currentMenuID { get { return _currentMenuID; } }
	private MQUIMenu _currentMenu;
	private Dictionary<string, MQUIMenu> _menuIndex = new Dictionary<string, MQUIMenu>();

	public int stackSize { get { return _menuStack.Count; } }

	/// <summary>
	/// Menus that are not shown are parented under this holder.
	/// </summary>
	private GameObject _inactiveHolder;

	private MQUIControls _uiControls;


	//--------------------------------------------------------------------------------

	void Awake( ) {
		_uiControls = MQUIControls.CreateAndRegisterControls();

		_inactiveHolder = new GameObject("Inactive Menus");
		_inactiveHolder.transform.SetParent(gameObject.transform);

		// create index to easily find screens
		for ( int i=0; i< _menus.Length; ++i ) {
			if (_menus[i] != null) {
				// Dictionary.Add throws if two menus report the same menuID.
				_menuIndex.Add(_menus[i].menuID, _menus[i]);
				_menus[i].transform.SetParent(_inactiveHolder.transform);
				_menus[i].gameObject.SetActive(false);
			}
		}
	}

	void Start( ) {
        TTInputManager.RegisterPersistant("Pause", OnPauseAction, TTInputManager.State.Pressed);
        var inputModule = GetComponentInChildren<InControlInputModule>();
        _uiControls.RegisterWithEventSystem(inputModule);
	}

	/// <summary>
	/// Passing false restores the canvases from the current menu: the menu canvas when one is
	/// shown, subtitles when none is.
	/// </summary>
	public void HideMenuGUI ( bool hide ) {
		if (hide == true) {
			_menuCanvas.gameObject.SetActive(false);
			_hudCanvas.gameObject.SetActive(false);
			_subtitleCanvas.gameObject.SetActive(false);
		} else {
			_menuCanvas.gameObject.SetActive(_currentMenu != null);
			_hudCanvas.gameObject.SetActive(true);
			_subtitleCanvas.gameObject.SetActive(_currentMenu == null );
		}
	}

	public void DisplayMenu( string menuID )
	{
		// Clears the history, so a later PopMenu closes the menu instead of going back. Passing
		// null closes everything.
		_menuStack.Clear();
		PushMenu(menuID);
	}

	public void PopMenu()
	{
		if (_menuStack.Count > 0) 
		{
			_menuStack.Pop();
			// The new top becomes active; popping the last entry passes null, which hides menus
			// and leaves GUI mode.
			var tmpMenuID = _menuStack.Count > 0 ? _menuStack.Peek() : null;
			SetActiveMenu(tmpMenuID);
		}
	}

	public void PushMenu( string menuID )
	{
		if (menuID == null) {
			_menuStack.Clear();
			// Resumes the FMOD events that OnPauseAction paused.
			RuntimeManager.PauseAllEvents(false);
		}
		else {
			_menuStack.Push(menuID);
		}
		SetActiveMenu(menuID);
	}

	private void SetActiveMenu( string  menuID )
	{
		MQUIMenu tmpMenu = null;

        if (menuID != null && _menuIndex.ContainsKey (menuID)) {
			tmpMenu = _menuIndex[menuID];
		}

		// An unknown id only logs a warning and is treated as no menu, so GUI mode turns off while
		// the id stays on the stack.
		if (menuID != null && tmpMenu == null) {
			Debug.LogWarning("No menu found for screen " + menuID);
		}

		var enableGUI = tmpMenu != null;
		EnableGUIMode(enableGUI);

		// only if the menu has changed
		if (_currentMenu != tmpMenu) {
			if (_currentMenu != null) {
				// Moving the menu off the canvas hides it at once, while Exit deactivates it after
				// its delay.
				_currentMenu.transform.SetParent(_inactiveHolder.transform);
				_currentMenu.Exit();
				_currentMenu = null;
			}
			_currentMenuID = menuID;
			_currentMenu = tmpMenu;
			if (_currentMenu != null) {
				_currentMenu.Enter();
				_currentMenu.transform.SetParent(_menuCanvas.transform);
				// Drawn first, behind the canvas's other children.
				_currentMenu.transform.SetAsFirstSibling();
			}
			
			UpdateButtonGuides();
		}

		_menuCanvas.gameObject.SetActive(enableGUI);
		_subtitleCanvas.gameObject.SetActive(!enableGUI);
	}

	private void EnableGUIMode(bool enable)
	{
		Cursor.visible = enable;
		MQPlayer.instance.EnablePlayerControl(!enable);
		TTMouseLook.instance.lockEnabled = !enable;
        TTMouseLook.instance.UpdateScreenLock(true);
        MQGameManager.instance.PauseGame(enable);

		// The menu actions are only switched on here; nothing in this method switches them off.
		if (enable) {
			TTInputManager.instance.EnableAction("Pause", true);
			TTInputManager.instance.EnableAction("MenuAction", true);
			TTInputManager.instance.EnableAction("MenuCancel", true);
            TTInputManager.instance.EnableAction("DemoRestart", true);
        }
	}

	private void UpdateButtonGuides() {
		var tmpButton =_currentMenu != null ? _currentMenu.selectButton : null;
		var selectButtonParent =_selectButtonGuide.transform.parent.gameObject;
		// A menu that returns null for a button hides that guide's parent, e.g. the default
		// backButton hides the back guide.
		selectButtonParent.SetActive(tmpButton != null);
		_selectButtonGuide.text = tmpButton != null ? tmpButton : string.Empty;

		tmpButton =_currentMenu != null ? _currentMenu.backButton : null;
		var backButtonParent =_backButtonGuide.transform.parent.gameObject;
		backButtonParent.SetActive(tmpButton != null);
		_backButtonGuide.text = tmpButton != null ? tmpButton : string.Empty;
	}

    private bool OnPauseAction(TTInputManager.Action action)
    {
        // Pause only acts when no menu or the pause menu is showing; in any other menu it does
        // nothing.
        if(_currentMenuID == "PauseMenu")
        {
            DisplayMenu(null);
        }
        else if (_currentMenuID == null)
        {
            DisplayMenu("PauseMenu");
            FMODUnity.RuntimeManager.PauseAllEvents(true);
        }

        return false;
    }
}
