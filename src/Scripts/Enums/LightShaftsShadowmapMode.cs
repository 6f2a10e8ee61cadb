/// <summary>
/// Shadowmap mode for light shafts; Dynamic, 0, is the default.
/// </summary>
public enum LightShaftsShadowmapMode
{
    Dynamic = 0,
    Static = 1,
}
