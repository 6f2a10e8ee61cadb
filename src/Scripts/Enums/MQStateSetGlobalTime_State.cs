/// <summary>
/// Three phases, Inactive 0 as default, Started 1, Finished 2.
/// </summary>
public enum MQStateSetGlobalTime_State
{
    Inactive = 0,
    Started = 1,
    Finished = 2,
}
