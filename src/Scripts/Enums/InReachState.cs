/// <summary>
/// Reach check result; NothingInRange, 0, is the default value.
/// </summary>
public enum InReachState
{
    NothingInRange = 0,
    ObjectInRange = 1,
}
