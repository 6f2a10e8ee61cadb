/// <summary>
/// Television on/off state; Off, 0, is the default.
/// </summary>
public enum TelevisionState
{
    Off = 0,
    On = 1,
}
