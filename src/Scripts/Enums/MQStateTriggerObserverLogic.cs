/// <summary>
/// Match rule for observers: any match (0, default) or all match.
/// </summary>
public enum MQStateTriggerObserverLogic
{
    TriggerWhenAnyMatch = 0,
    TriggerWhenAllMatch = 1,
}
