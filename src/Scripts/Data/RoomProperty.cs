/// <summary>
/// Two room property values, O and P, valued 0 and 1.
/// </summary>
public enum RoomProperty
{
    O,
    P
}
