/// <summary>
/// Faint cycle Conscious 0, Fainting, Fainted, Waking 3 in order.
/// </summary>
public enum PlayerFaintState
{
    Conscious = 0,
    Fainting = 1,
    Fainted = 2,
    Waking = 3,
}
