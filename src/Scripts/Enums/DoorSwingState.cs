/// <summary>
/// Door swing switch; NoSwing, 0, is the default value.
/// </summary>
public enum DoorSwingState
{
    NoSwing = 0,
    Swing = 1,
}
