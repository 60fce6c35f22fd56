/*
 * Pairs a character entity with a DishPartComponent, both assigned by the constructor.
 */
using AlphaECS;
using UnityEngine;

public class FoodEatenEvent
{
    public IEntity Character;
    public DishPartComponent Food;

    public FoodEatenEvent(IEntity character, DishPartComponent food)
    {
        Character = character;
        Food = food;
    }
}
