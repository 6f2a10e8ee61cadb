/*
 * Touch source kinds, Direct 0 as default, then Indirect, Stylus, Mouse.
 */
namespace InControl
{
    public enum TouchType
    {
        Direct = 0,
        Indirect = 1,
        Stylus = 2,
        Mouse = 3,
    }
}
