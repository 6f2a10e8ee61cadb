/// <summary>
/// CanSee is 0, so a default MQPlayerCanSeeState means the player can see.
/// </summary>
public enum MQPlayerCanSeeState
{
    CanSee = 0,
    Blind = 1,
}
