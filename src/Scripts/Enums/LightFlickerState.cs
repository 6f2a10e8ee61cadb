/// <summary>
/// Flicker switch, Off 0 as default and On 1.
/// </summary>
public enum LightFlickerState
{
    Off = 0,
    On = 1,
}
