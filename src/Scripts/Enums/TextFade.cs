/// <summary>
/// Text fade mode, None 0 as default, FadeIn 1, FadeOut 2.
/// </summary>
public enum TextFade
{
    None = 0,
    FadeIn = 1,
    FadeOut = 2,
}
