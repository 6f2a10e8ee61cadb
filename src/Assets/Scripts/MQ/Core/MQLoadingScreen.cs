/*
 * Loading screen that resets its label to "Loading..." on entry. While it is shown, it subscribes
 * to the game manager's loading observers so each reported description appears on the label, and
 * it unsubscribes on exit.
 */
using UnityEngine;
using UnityEngine.UI;

public class MQLoadingScreen : MQUIMenu
{
    [SerializeField]
    [Header("General")]
    private Text _loadingLabel;

    public override string menuID
    {
        get { return "LoadingScreen"; }
    }

    public Text loadingLabel
    {
        get { return _loadingLabel; }
    }

    public override string selectButton
    {
        get { return null; }
    }

    protected override void OnStart()
    {
    }

    protected override void OnEnter()
    {
        _loadingLabel.text = "Loading...";
        MQGameManager.instance.loadingObservers += OnLoadingEvent;
    }

    protected override void OnExit()
    {
        MQGameManager.instance.loadingObservers -= OnLoadingEvent;
    }

    private void OnLoadingEvent(string description)
    {
        // For example, a description of "Terrain" is shown as "Terrain...".
        _loadingLabel.text = description + "...";
    }
}
