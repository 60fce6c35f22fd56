/*
 * Carries the DishComponent given to its constructor, stored in a public field.
 */
using UnityEngine;

public class FinishedEatingDishEvent
{
    public DishComponent Dish;

    public FinishedEatingDishEvent(DishComponent dish)
    {
        Dish = dish;
    }
}
