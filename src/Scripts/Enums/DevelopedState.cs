/// <summary>
/// Developed flag as enum; Undeveloped, 0, is the default value.
/// </summary>
public enum DevelopedState
{
    Undeveloped = 0,
    Developed = 1,
}
