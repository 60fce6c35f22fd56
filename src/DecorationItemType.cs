/// <summary>
/// The kind of a decoration; a Cloth gets the wide puff when placed.
/// </summary>
public enum DecorationItemType
{
    None,
    Cloth
}
