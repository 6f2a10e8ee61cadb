/// <summary>
/// Screen check state; StateOff 0 as default, then off-screen and on-screen.
/// </summary>
public enum OnScreenState
{
    StateOff = 0,
    IsOffScreen = 1,
    IsOnScreen = 2,
}
