using UnityEngine;

/// <summary>
/// Carries the ingredients of the pizza put in the oven.
/// </summary>
public class PizzaInTheOven
{
    public Transform[] Ingredients;

    public PizzaInTheOven(Transform[] ingredients)
    {
        Ingredients = ingredients;
    }
}
