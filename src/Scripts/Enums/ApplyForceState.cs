/// <summary>
/// Two force states; NoForce is 0 and therefore the default value.
/// </summary>
public enum ApplyForceState
{
    NoForce = 0,
    Force = 1,
}
