/// <summary>
/// Three receiver event kinds numbered 0 to 2, receivedObject default.
/// </summary>
public enum ReceivableEventType
{
    receivedObject = 0,
    objectRemoved = 1,
    objectLimitReached = 2,
}
