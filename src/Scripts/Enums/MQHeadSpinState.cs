/// <summary>
/// Head spin mode, Default 0 or WatchingPlayer 1.
/// </summary>
public enum MQHeadSpinState
{
    Default = 0,
    WatchingPlayer = 1,
}
