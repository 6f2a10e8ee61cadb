/// <summary>
/// Enabled is 0 here, so a default EnabledState means Enabled.
/// </summary>
public enum EnabledState
{
    Enabled = 0,
    Disabled = 1,
}
