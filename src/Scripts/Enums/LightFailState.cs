/// <summary>
/// Four light failure states, Active 0 as default through Spare 3.
/// </summary>
public enum LightFailState
{
    Active = 0,
    Triggering = 1,
    Disabled = 2,
    Spare = 3,
}
