/*
 * Button state where Pressed is 0, so default reads as Pressed.
 */
namespace XInputDotNetPure
{
    public enum ButtonState
    {
        Pressed = 0,
        Released = 1,
    }
}
