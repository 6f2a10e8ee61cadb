/*
 * Splash screen menu registered as "SplashScreen"; it has no start or entry behaviour of its own.
 */
using UnityEngine;

public class MQSplashScreen : MQUIMenu
{
    public override string menuID
    {
        get
        {
            return "SplashScreen";
        }
    }

    protected override void OnStart()
    {
    }

    protected override void OnEnter()
    {
    }
}
