/// <summary>
/// How a dish part is taken: the animator's "FoodType" picks the catch to play.
/// </summary>
public enum FoodAffordance
{
    Eat,
    Drink
}
