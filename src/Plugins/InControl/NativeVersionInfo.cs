/*
 * Four unsigned version parts, major, minor, patch and build, as fields.
 */
namespace InControl
{
    public struct NativeVersionInfo
    {
        public uint major;
        public uint minor;
        public uint patch;
        public uint build;
    }
}
