/// <summary>
/// Two states, Inactive 0 as the default and Pending 1.
/// </summary>
public enum MQUnseenTransformState
{
    Inactive = 0,
    Pending = 1,
}
