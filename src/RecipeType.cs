/// <summary>
/// Recipe kinds; None is zero and Any comes after every specific kind.
/// </summary>
public enum RecipeType
{
    None,
    Pasta,
    Pizza,
    Salad,
    Sandwich,
    Wok,
    Smoothie,
    Any
}
