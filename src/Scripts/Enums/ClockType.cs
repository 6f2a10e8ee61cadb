/// <summary>
/// Four clock kinds numbered 0 to 3, Grandfather being the default.
/// </summary>
public enum ClockType
{
    Grandfather = 0,
    Desk = 1,
    Mantle = 2,
    Hanging = 3,
}
