/*
 * Main menu configured for a demo build. On start it wires the button clicks, builds the version
 * label and renames New Game to "Start game". It then hides Load, Options, mode, time period and
 * the zone, story and time submenus, and relinks navigation and layout so New Game and Quit sit
 * together. On each entry it hides the loading label, resumes FMOD events, starts the menu music
 * and focuses New Game.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Script to handle the main menu logic behind the menu transitions.
/// </summary>
public class MQMainMenu : MQUIMenu
{
    #region Exposed Fields
    [SerializeField]
    [Header("General")]
    private Text _loadingLabel;

    [SerializeField]
    private Text _versionLabel;

    [SerializeField]
    private Button _newGameButton;

    [SerializeField]
    private Button _loadGameButton;

    [SerializeField]
    private Button _optionsButton;

    [SerializeField]
    private Button _quitButton;

    [SerializeField]
    private Button _modeButton;

    [SerializeField]
    private Button _timePeriodButton;

    [SerializeField]
    [Header("Zones")]
    private GameObject _zoneSelectButtonPrefab;

    [SerializeField]
    private RectTransform _zoneMenu;

    [SerializeField]
    [Header("Story")]
    private GameObject _storySelectButtonPrefab;

    [SerializeField]
    private RectTransform _storyMenu;

    [SerializeField]
    private RectTransform _timeMenu;

    #endregion Exposed Fields

    public override string menuID => "MainMenu";

    public Text loadingLabel
    {
        get { return _loadingLabel; }
    }

    protected override void OnStart()
    {
        //Menu events
        _newGameButton.onClick.AddListener(OnNewGameClicked);
        _loadGameButton.onClick.AddListener(OnLoadGameClicked);
        _optionsButton.onClick.AddListener(OnOptionsClicked);
        _quitButton.onClick.AddListener(OnQuitClicked);

        string v = "Version";

        v += " demo";
        // The label reads "Version demo " followed by the build settings' version number.
        _versionLabel.text = v + " " + MQGameManager.instance.buildSettings.versionNumber;

        _newGameButton.GetComponent<Text>().text = "Start game";
        _loadGameButton.gameObject.SetActive(false);
        _optionsButton.gameObject.SetActive(false);

        // Reconfigure the menu buttons so we can skip the hidden buttons
        // when cycling through with the D-pad.
        Navigation navigation = _newGameButton.navigation;
        // Navigation is a struct, so each copy is edited and then assigned back; changing the copy
        // alone would have no effect on the button.
        navigation.selectOnDown = _quitButton;
        _newGameButton.navigation = navigation;
        navigation = _quitButton.navigation;
        navigation.selectOnUp = _newGameButton;
        _quitButton.navigation = navigation;

        RectTransform rect = _quitButton.GetComponent<RectTransform>();
        RectTransform loadRect = _loadGameButton.GetComponent<RectTransform>();
        // Quit takes the anchors of the hidden Load button, so it is drawn where Load would have
        // been.
        rect.anchorMin = loadRect.anchorMin;
        rect.anchorMax = loadRect.anchorMax;

        _modeButton.gameObject.SetActive(false);
        _timePeriodButton.gameObject.SetActive(false);

        _storyMenu.gameObject.SetActive(false);
        _timeMenu.gameObject.SetActive(false);
        _zoneMenu.gameObject.SetActive(false);
    }

    protected override void OnEnter()
    {
        _loadingLabel.enabled = false;

        // This undoes the PauseAllEvents(true) call made by the demo end screen.
        FMODUnity.RuntimeManager.PauseAllEvents(false);
        MQGameManager.instance.StartMenuMusic(true);

        // Select the top menu button.
        SelectDefaultMenuItem(_newGameButton);
    }

    private void OnNewGameClicked()
    {
        // From here the flow runs through rating guidance, the headphones notice, the controls
        // screen and the game intro, and ends in StartGame.
        uiManager.DisplayMenu("DemoRatingGuidance");
    }

    private void OnLoadGameClicked()
    {

    }

    private void OnOptionsClicked()
    {

    }

    private void OnQuitClicked()
    {
        MQGameManager.instance.QuitGame();
    }
}
