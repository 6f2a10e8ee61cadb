/// <summary>
/// Door rotation speed modes, Normal 0 as default through SlowAjar 4.
/// </summary>
public enum DoorStateRotateBehaviour
{
    Normal = 0,
    Slow = 1,
    Fast = 2,
    Nudge = 3,
    SlowAjar = 4,
}
