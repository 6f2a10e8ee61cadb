/*
 * Two sprite shapes, Oval 0 as default and Rectangle 1.
 */
namespace InControl
{
    public enum TouchSpriteShape
    {
        Oval = 0,
        Rectangle = 1,
    }
}
