/// <summary>
/// Yes is 0 here, so a default InterruptCoroutine means Yes.
/// </summary>
public enum InterruptCoroutine
{
    Yes = 0,
    No = 1,
}
