using AlphaECS;

/// <summary>
/// Published by TryCatchFood for the entity whose animator tries to catch the food.
/// </summary>
public class TryCatchFoodEvent
{
    public IEntity Entity;

    public TryCatchFoodEvent(IEntity entity)
    {
        Entity = entity;
    }
}
