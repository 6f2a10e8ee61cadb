/*
 * Four player slots numbered 0 to 3, One being the default.
 */
namespace XInputDotNetPure
{
    public enum PlayerIndex
    {
        One = 0,
        Two = 1,
        Three = 2,
        Four = 3,
    }
}
