/// <summary>
/// Hand preference with Either 0 as default, then Left, Right.
/// </summary>
public enum PreferredHand
{
    Either = 0,
    Left = 1,
    Right = 2,
}
