/// <summary>
/// Timer states from Reset 0 as default to AtLimit 4.
/// </summary>
public enum TimerState
{
    Reset = 0,
    Paused = 1,
    Incrementing = 2,
    Decrementing = 3,
    AtLimit = 4,
}
