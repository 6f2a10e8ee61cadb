/*
 * Controls screen that the headphones notice shows and the pause menu pushes. Continue appears
 * only when the UI manager's stack holds exactly one menu, and it leads to the game intro. Back
 * pops the stack when it is deeper than one and otherwise shows the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MQDemoControls : MQUIMenu
{
    [SerializeField]
    [Header("General")]
    private Button _continueButton;

    [SerializeField]
    private Button _backButton;

    public override string menuID => "DemoControls";

    protected override void OnStart()
    {
        _continueButton.onClick.AddListener(OnContinueClicked);
        _backButton.onClick.AddListener(OnBackClicked);
    }

    protected override void OnEnter()
    {
        _continueButton.gameObject.SetActive(uiManager.stackSize == 1);
        // When Continue is hidden, default focus falls to Back.
        SelectDefaultMenuItem(_continueButton.gameObject.activeSelf ? _continueButton : _backButton);
    }

    private void OnContinueClicked()
    {
        uiManager.DisplayMenu("GameIntro");
    }

    private void OnBackClicked()
    {
        if (uiManager.stackSize > 1)
        {
            uiManager.PopMenu();
        }
        else
        {
            uiManager.DisplayMenu("MainMenu");
        }
    }
}
