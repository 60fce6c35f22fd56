using AlphaECS;

/// <summary>
/// Carries the pizza ingredient entity that was undone.
/// </summary>
public class UndoPizzaIngredient
{
    public IEntity Entity;

    public UndoPizzaIngredient(IEntity entity)
    {
        Entity = entity;
    }
}
