/*
 * Rating guidance screen with Continue focused by default. Continue moves on to the headphones
 * notice, and Back returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MQDemoRatingMenu : MQUIMenu
{
    [SerializeField]
    [Header("General")]
    private Button _continueButton;
    
    [SerializeField]
    private Button _backButton;

    public override string menuID
    {
        get { return "DemoRatingGuidance"; }
    }

    protected override void OnStart()
    {
        _continueButton.onClick.AddListener(OnContinueClicked);
        _backButton.onClick.AddListener(OnBackClicked);
    }

    protected override void OnEnter()
    {
        SelectDefaultMenuItem(_continueButton);
    }
    
    private void OnContinueClicked()
    {
        uiManager.DisplayMenu("HeadphonesPlease");
    }

    private void OnBackClicked()
    {
        uiManager.DisplayMenu("MainMenu");
    }
}
