/*
 * Axis lock choice; None, 0, is the default meaning no axis.
 */
namespace InControl
{
    public enum LockAxis
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
    }
}
