/// <summary>
/// Pose flag; NotPosing is 0 and therefore the default value.
/// </summary>
public enum PlayerPoseState
{
    NotPosing = 0,
    Posing = 1,
}
