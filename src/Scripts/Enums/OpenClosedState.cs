/// <summary>
/// Closed 0 as default, Open 1, Locked 2 for openable objects.
/// </summary>
public enum OpenClosedState
{
    Closed = 0,
    Open = 1,
    Locked = 2,
}
