/// <summary>
/// Flame state where Active is 0, making the default active.
/// </summary>
public enum FlameState
{
    Active = 0,
    Inactive = 1,
}
