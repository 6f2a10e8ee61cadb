/// <summary>
/// Sound play flag, DontPlay 0 as default and Play 1.
/// </summary>
public enum PlaySoundState
{
    DontPlay = 0,
    Play = 1,
}
