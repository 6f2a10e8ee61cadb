/// <summary>
/// Book state with Closed 0 as default and Open 1.
/// </summary>
public enum InteractiveBookState
{
    Closed = 0,
    Open = 1,
}
