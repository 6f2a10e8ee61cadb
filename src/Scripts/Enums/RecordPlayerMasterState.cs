/// <summary>
/// Record player modes, RecordOff 0 as default, RecordOn, RecordStutter.
/// </summary>
public enum RecordPlayerMasterState
{
    RecordOff = 0,
    RecordOn = 1,
    RecordStutter = 2,
}
