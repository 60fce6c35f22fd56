/// <summary>
/// How a customer takes a dish part: eaten or drunk.
/// </summary>
public enum FoodAffordance
{
    Eat,
    Drink
}
