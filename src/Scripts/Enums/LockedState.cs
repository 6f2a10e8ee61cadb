/// <summary>
/// Locked is 0 here, so a default LockedState means Locked.
/// </summary>
public enum LockedState
{
    Locked = 0,
    Unlocked = 1,
}
