/*
 * Pause menu whose Resume button calls DisplayMenu(null) and whose Quit button reloads scene 0.
 * Its version label is built on start in the same way as the main menu's.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MQPauseMenu : MQUIMenu
{
    [SerializeField]
    [Header("General")]
    private Button _resumeButton;
    [SerializeField]
    private Button _optionsButton;
    [SerializeField]
    private Button _quitButton;
    [SerializeField]
    private Text _versionLabel;

    public override string menuID => "PauseMenu";

    protected override void OnStart()
    {
        // Button events
        _resumeButton.onClick.AddListener(OnResumeClicked);
        _optionsButton.onClick.AddListener(OnOptionsClicked);
        _quitButton.onClick.AddListener(OnQuitClicked);

        string v = "Version";
        v += " demo";
        _versionLabel.text = v + " " + MQGameManager.instance.buildSettings.versionNumber;

        // The options button is relabelled "Controls" because it opens the controls screen.
        _optionsButton.GetComponent<Text>().text = "Controls";
    }

    protected override void OnEnter()
    {
        SelectDefaultMenuItem(_resumeButton);
    }

    private void OnResumeClicked()
    {
        uiManager.DisplayMenu(null);
    }

    private void OnOptionsClicked()
    {
        // Pushing keeps this menu beneath the controls screen, which then hides its Continue
        // button and pops back here on Back.
        uiManager.PushMenu("DemoControls");
    }

    private void OnQuitClicked()
    {
        SceneManager.LoadScene(0);
    }
}
