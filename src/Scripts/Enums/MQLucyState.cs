/// <summary>
/// Five states from Inactive 0 through Standing, Watching, Lunging to Gone.
/// </summary>
public enum MQLucyState
{
    Inactive = 0,
    Standing = 1,
    Watching = 2,
    Lunging = 3,
    Gone = 4,
}
