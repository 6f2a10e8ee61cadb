/// <summary>
/// Subtitle placements, OffScreen 0 as the default through CenterOfScreen 4.
/// </summary>
public enum SubtitlePosition
{
    OffScreen = 0,
    OnCharacter = 1,
    LeftOfScreen = 2,
    RightOfScreen = 3,
    CenterOfScreen = 4,
}
