/*
 * Names four tonemapping choices; Disabled is 0, the default value.
 */
namespace AmplifyColor
{
    public enum Tonemapping
    {
        Disabled = 0,
        Photographic = 1,
        FilmicHable = 2,
        FilmicACES = 3,
    }
}
