/// <summary>
/// Six door states; Closing is 0, so default reads as Closing.
/// </summary>
public enum DoorState
{
    Closing = 0,
    Opening = 1,
    Closed = 2,
    Opened = 3,
    ClosedAjar = 4,
    Interact = 5,
}
