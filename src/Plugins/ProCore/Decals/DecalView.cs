/*
 * Two decal view modes, Organizational as 0 and Atlas as 1.
 */
namespace ProCore.Decals
{
    public enum DecalView
    {
        Organizational = 0,
        Atlas = 1,
    }
}
