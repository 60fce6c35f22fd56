/*
 * Carries one entity reference, assigned from the constructor argument.
 */
using AlphaECS;

public class RecoverIngredientEvent
{
    public IEntity Entity;

    public RecoverIngredientEvent(IEntity entity)
    {
        Entity = entity;
    }
}
