/// <summary>
/// Kinds of item; Equipment is the only value.
/// </summary>
public enum ItemType
{
    Equipment
}
