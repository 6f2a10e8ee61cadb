/// <summary>
/// Openable object kinds, Nothing 0 as default through FilingCabinet 6.
/// </summary>
public enum OpenClosedStateType
{
    Nothing = 0,
    SmallDraw = 1,
    MediumDraw = 2,
    LargeDraw = 3,
    Cupboard = 4,
    MedicineCabinet = 5,
    FilingCabinet = 6,
}
