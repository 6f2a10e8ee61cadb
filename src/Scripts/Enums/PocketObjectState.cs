/// <summary>
/// Pocket object states, Placed 0 as default through Inactive 3.
/// </summary>
public enum PocketObjectState
{
    Placed = 0,
    Held = 1,
    Dropped = 2,
    Inactive = 3,
}
