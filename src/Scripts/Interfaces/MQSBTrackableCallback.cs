/// <summary>
/// Callback receiving a field's name and new boxed value on update.
/// </summary>
public interface MQSBTrackableCallback
{
    void TrackableFieldUpdated(string fieldName, object fieldValue);
}
