/*
 * Kinds of binding source, with None as 0 and the default.
 */
namespace InControl
{
    public enum BindingSourceType
    {
        None = 0,
        DeviceBindingSource = 1,
        KeyBindingSource = 2,
        MouseBindingSource = 3,
        UnknownDeviceBindingSource = 4,
    }
}
