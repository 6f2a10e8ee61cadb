/// <summary>
/// Marker attribute with no members; only its presence on a class matters.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Class)] 
public class TTKeepEnabledWhenInvisible : System.Attribute
{
    // Keeps the connected component enabled even when the object is
    // not visible to any camera.
}
