/*
 * Carries an OutsideFoodComponent and, optionally, an entity array. The one-argument constructor
 * leaves Pieces null, so readers must handle both the null and the filled form.
 */
using UnityEngine;
using AlphaECS;
using UnityEngine.EventSystems;

public class ItemReturnedToInventoryEvent
{
    public IEntity[] Pieces;
    public OutsideFoodComponent OutsideFoodComponent;

    public ItemReturnedToInventoryEvent(OutsideFoodComponent outsideFoodComponent, IEntity[] pieces)
    {
        OutsideFoodComponent = outsideFoodComponent;
        Pieces = pieces;
    }

    public ItemReturnedToInventoryEvent(OutsideFoodComponent ingredientComponent)
    {
        OutsideFoodComponent = ingredientComponent;
    }
}
