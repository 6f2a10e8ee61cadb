/// <summary>
/// Handle swing switch with Off 0 as default, On 1.
/// </summary>
public enum DoorHandleSwingState
{
    Off = 0,
    On = 1,
}
