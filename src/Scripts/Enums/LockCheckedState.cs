/// <summary>
/// Whether a lock was checked; NotChecked, 0, is default.
/// </summary>
public enum LockCheckedState
{
    NotChecked = 0,
    Checked = 1,
}
