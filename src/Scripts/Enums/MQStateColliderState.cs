/// <summary>
/// Collider occupancy; NotInside is 0 and therefore the default.
/// </summary>
public enum MQStateColliderState
{
    NotInside = 0,
    Inside = 1,
}
