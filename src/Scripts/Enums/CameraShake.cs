/// <summary>
/// Camera shake switch, Off 0 as default and On 1.
/// </summary>
public enum CameraShake
{
    Off = 0,
    On = 1,
}
