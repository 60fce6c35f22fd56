using AlphaECS;

/// <summary>
/// Carries the pizza ingredient put back.
/// </summary>
public class UndoPizzaIngredient
{
    public IEntity Entity;
}
