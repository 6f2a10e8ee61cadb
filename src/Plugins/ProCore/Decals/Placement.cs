/*
 * Decal placement mode, Fixed 0 as default or Random 1.
 */
namespace ProCore.Decals
{
    public enum Placement
    {
        Fixed = 0,
        Random = 1,
    }
}
