/*
 * Headphones notice that waits one frame after entry and then listens for the "MenuAction" press.
 * That press stops any pending delay routine and shows the controls menu, and leaving the menu
 * removes the handler.
 */
using System.Collections;
using UnityEngine;

public class MQDemoHeadphones : MQUIMenu
{
    private IEnumerator _delayRoutine;

    public override string menuID => "HeadphonesPlease";

    public override string selectButton => "Continue";

    protected override void OnStart()
    {
    }

    protected override void OnEnter()
    {
        StartCoroutine(RegisterSkipAction());
    }

    protected override void OnExit()
    {
        TTInputManager.Remove("MenuAction", OnSkipAction);
    }

    private IEnumerator GotoMenuAfterDelay(string menu, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        uiManager.DisplayMenu(menu);
        _delayRoutine = null;
    }

    private IEnumerator RegisterSkipAction()
    {
        // Because registration is deferred by a frame, an action press handled in the same frame
        // as entry never reaches OnSkipAction.
        yield return null;
        TTInputManager.Register("MenuAction", OnSkipAction, TTInputManager.State.Pressed);
    }

    private bool OnSkipAction(TTInputManager.Action action)
    {
        if (_delayRoutine != null)
        {
            StopCoroutine(_delayRoutine);
        }

        uiManager.DisplayMenu("DemoControls");
        return true;
    }
}
