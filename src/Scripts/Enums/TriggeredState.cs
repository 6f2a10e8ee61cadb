/// <summary>
/// Trigger flag; NotTriggered is 0 and therefore the default value.
/// </summary>
public enum TriggeredState
{
    NotTriggered = 0,
    Triggered = 1,
}
