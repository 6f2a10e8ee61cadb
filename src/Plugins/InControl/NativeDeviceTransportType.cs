/*
 * Device transport kind stored as ushort; Unknown is 0 and the default.
 */
namespace InControl
{
    public enum NativeDeviceTransportType : ushort
    {
        Unknown = 0,
        USB = 1,
        Bluetooth = 2,
    }
}
