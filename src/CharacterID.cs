/// <summary>
/// Character identifiers; None is zero, the value before one is set.
/// </summary>
public enum CharacterID
{
    None,
    Bip,
    ZenleTix,
    Hoopa,
    Moo,
    Olette
}
