/// <summary>
/// String constants for screen and button names shared across UI code; each value must match its
/// target exactly, and DemoHeadphones holds "HeadphonesPlease", so match on the value, not the
/// constant's name.
/// </summary>
public static class MQUI
{
    public const string SplashScreen = "SplashScreen";
    public const string MainMenu = "MainMenu";
    public const string PauseMenu = "PauseMenu";
    public const string DemoEndScreen = "DemoEndScreen";
    public const string DemoRatingGuidance = "DemoRatingGuidance";
    public const string DemoHeadphones = "HeadphonesPlease";
    public const string DemoControls = "DemoControls";
    public const string LoadingScreen = "LoadingScreen";
    public const string GameIntro = "GameIntro";
    public const string ButtonSelect = "Select";
    public const string ButtonBack = "Back";
}
