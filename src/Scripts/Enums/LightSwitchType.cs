/// <summary>
/// Four switch variants TypeA to TypeD, numbered 0 to 3.
/// </summary>
public enum LightSwitchType
{
    TypeA = 0,
    TypeB = 1,
    TypeC = 2,
    TypeD = 3,
}
