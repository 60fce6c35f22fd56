/// <summary>
/// How a dish part is taken: eaten, or drunk (the drink is tilted to the mouth).
/// </summary>
public enum FoodAffordance
{
    Eat,
    Drink
}
