/// <summary>
/// Animation control states Off 0 as default through Restart 4.
/// </summary>
public enum StateAnimation
{
    Off = 0,
    Run = 1,
    Finished = 2,
    Pause = 3,
    Restart = 4,
}
