/// <summary>
/// Placement modes; FreePlacement, 0, is the default value.
/// </summary>
public enum PlacementType
{
    FreePlacement = 0,
    PlaceOnSurface = 1,
    PlaceExactly = 2,
}
