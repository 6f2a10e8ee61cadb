/// <summary>
/// Visibility test source: default bounds (0), all child bounds, or collider.
/// </summary>
public enum MQUnseenVisibilityMode
{
    DefaultBounds = 0,
    ThisAndAllChildBounds = 1,
    Collider = 2,
}
