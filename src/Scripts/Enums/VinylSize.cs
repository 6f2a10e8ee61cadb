/// <summary>
/// Record sizes SevenInch 0 as default, TenInch 1, TwelveInch 2.
/// </summary>
public enum VinylSize
{
    SevenInch = 0,
    TenInch = 1,
    TwelveInch = 2,
}
