/// <summary>
/// Switch position, LightOff 0 as default and LightOn 1.
/// </summary>
public enum LightSwitchState
{
    LightOff = 0,
    LightOn = 1,
}
