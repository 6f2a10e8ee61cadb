/// <summary>
/// Inspection flag; NotInspecting is 0 and therefore the default.
/// </summary>
public enum InspectionState
{
    NotInspecting = 0,
    Inspecting = 1,
}
