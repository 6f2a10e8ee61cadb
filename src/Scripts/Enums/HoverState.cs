/// <summary>
/// Four hover phases, HoverOff 0 as default, then Approaching, Hovering, Rescinding.
/// </summary>
public enum HoverState
{
    HoverOff = 0,
    Approaching = 1,
    Hovering = 2,
    Rescinding = 3,
}
