/// <summary>
/// Door shake switch; NoShake is 0 and the default.
/// </summary>
public enum DoorShakeState
{
    NoShake = 0,
    Shake = 1,
}
