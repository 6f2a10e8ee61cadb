/// <summary>
/// Visible is 0, so a default VisibilityState means Visible.
/// </summary>
public enum VisibilityState
{
    Visible = 0,
    Invisible = 1,
}
