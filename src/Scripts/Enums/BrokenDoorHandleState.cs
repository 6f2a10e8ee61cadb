/// <summary>
/// Door handle condition; NotBroken is 0, so the default is intact.
/// </summary>
public enum BrokenDoorHandleState
{
    NotBroken = 0,
    Broken = 1,
}
