/// <summary>
/// Volume on/off state with Off 0 as the default.
/// </summary>
public enum VolumeState
{
    Off = 0,
    On = 1,
}
