/// <summary>
/// Telephone states Inactive 0 as default, Ringing 1, PickedUp 2.
/// </summary>
public enum TelephoneState
{
    Inactive = 0,
    Ringing = 1,
    PickedUp = 2,
}
