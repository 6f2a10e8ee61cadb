/// <summary>
/// Light on/off state; Off is 0 and the default.
/// </summary>
public enum LightState
{
    Off = 0,
    On = 1,
}
