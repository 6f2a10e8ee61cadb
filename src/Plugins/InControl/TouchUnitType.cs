/*
 * Touch measurements in Percent, the 0 default, or in Pixels.
 */
namespace InControl
{
    public enum TouchUnitType
    {
        Percent = 0,
        Pixels = 1,
    }
}
