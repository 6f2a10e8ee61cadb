/*
 * End-of-demo screen that pauses every FMOD event on entry and focuses Restart. Restart reloads
 * the scene at build index 0, and Quit hands off to the game manager's quit routine.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MQDemoEndScreen : MQUIMenu
{
    [SerializeField]
    [Header("General")]
    private Button _restartButton;

    [SerializeField]
    private Button _quitButton;

    public override string menuID => "DemoEndScreen";

    protected override void OnStart()
    {
        _restartButton.onClick.AddListener(OnRestartClicked);
        _quitButton.onClick.AddListener(OnQuitClicked);
    }

    protected override void OnEnter()
    {
        // The events stay paused until something resumes them; the main menu's OnEnter unpauses
        // all events.
        RuntimeManager.PauseAllEvents(paused: true);
        SelectDefaultMenuItem(_restartButton);
    }

    private void OnRestartClicked()
    {
        SceneManager.LoadScene(0);
    }

    private void OnQuitClicked()
    {
        MQGameManager.instance.QuitGame();
    }
}
