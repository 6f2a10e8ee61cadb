/// <summary>
/// Pick-up states where Disabled is -1, so the 0 default is Placed.
/// </summary>
public enum PickUpState
{
    Disabled = -1,
    Placed = 0,
    Inspected = 1,
    Held = 2,
    Dropped = 3,
    Kept = 4,
    Launched = 5,
}
