/*
 * Base class for a menu screen shown by MQUIManager. Enter activates the object and calls OnEnter.
 * Exit clears the UI selection, calls OnExit and deactivates the object after half a second of
 * real time. One coroutine handle keeps the two apart: a new Exit or an Enter stops any pending
 * deactivation. While the active input device's name contains "Controller", Update restores the
 * default selection when nothing usable is selected, so gamepad navigation keeps a focus.
 */
using InControl;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class MQUIMenu : MonoBehaviour {
	
	public abstract string menuID { get; }
	
	private RectTransform _thisPanel;
	public RectTransform thisPanel { get { return _thisPanel; } }

	public MQUIManager uiManager { get { return MQGameManager.instance.uiManager; } }

	private IEnumerator _exitRoutine;

	/// <summary>
	/// The label for the select guide; the back guide's null default hides it.
	/// </summary>
	public virtual string selectButton {
		get { return "Select"; }
	}

	public virtual string backButton {
		get { return null; }
	}
	
	void Start() {
		_thisPanel = GetComponent<RectTransform>();
		OnStart();
	}
	
	protected virtual void OnStart() { }
	
	public void Exit() {
		// force close the dropdown to a void a bug
		EventSystem.current.firstSelectedGameObject = null;
		EventSystem.current.SetSelectedGameObject(null);

		OnExit();
		if(_exitRoutine != null)
		{
			StopCoroutine(_exitRoutine);
		}
		_exitRoutine = DisableAfterAnimation();
		StartCoroutine(_exitRoutine);
	}
	
	protected virtual void OnExit() { }
	
	public void Enter() {
		if (_exitRoutine != null)
		{
			StopCoroutine(_exitRoutine);
		}

		gameObject.SetActive(true);
		OnEnter();
	}
	
	protected virtual void OnEnter() { }

    IEnumerator DisableAfterAnimation()
    {
        // Real time is used so the delay does not depend on Time.timeScale, since the game is
        // paused while menus are shown.
        yield return new WaitForSecondsRealtime(0.5f);
        gameObject.SetActive(false);
        _exitRoutine = null;
    }

	/// <summary>
	/// Stays null until SelectDefaultMenuItem is called, and Update would then select nothing.
	/// </summary>
	GameObject _defaultMenuObject;

	protected void SelectDefaultMenuItem(Button button)
	{	
		EventSystem.current.firstSelectedGameObject = button.gameObject;
		_defaultMenuObject = button.gameObject;
		EventSystem.current.SetSelectedGameObject(_defaultMenuObject);
	}

	private void Update() {
		var currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
		// if we changed controller type, check if current selected UI element is interactible.
		if(InputManager.ActiveDevice.Name.Contains("Controller")) {
            // A null selection, an empty name or an inactive object all count as nothing usable
            // selected.
            if (currentSelectedGameObject == null || currentSelectedGameObject.name == string.Empty || !currentSelectedGameObject.activeInHierarchy)
            {
				EventSystem.current.SetSelectedGameObject(_defaultMenuObject);
			}
		}
	}
}
