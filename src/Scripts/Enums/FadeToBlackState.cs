/// <summary>
/// Fade-to-black switch with Off 0 as the default value.
/// </summary>
public enum FadeToBlackState
{
    Off = 0,
    On = 1,
}
