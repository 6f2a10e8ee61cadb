/// <summary>
/// Zero is -1, so a default PlaybackSpeed is ThirtyThree, not Zero.
/// </summary>
public enum PlaybackSpeed
{
    Zero = -1,
    ThirtyThree = 0,
    FortyFive = 1,
    SeventyEight = 2,
}
