/*
 * Lists the food types and lets an object carry one of them.
 */
using System;
using AlphaECS.Unity;

using UnityEngine;
using UnityEngine.Events;
using UniRx;


# region IDs
public enum FoodType
{
    MaxItem30, Dimsum, Daetuk, Bottle, Box, Fish, Steak,
    Bread4Piece, BreadHalf, BreadHalf_Base, Flour, Flour_Base, Egg, Lettuce, Cutlet, Tofu,
    Tomato, Cucumber, Peperoni, Pineapple, Cheese, Bacon, Beef, Sausage,
    Seaweed, Banana, HotDog, Doughnut, Milk, Carrot, Potato, Mushroom, Brocolli,
    Ramen, ChaSiu, SoftBoiledEgg, HardBoiledEgg, Spaghetti, Penne, Rice, Piece,
    /// <summary>
    /// MaxItem is the last member, so its implicit value, 41, equals the number of members before
    /// it; inserting a member earlier renumbers every member after it.
    /// </summary>
    MaxItem,
}
#endregion

public class FoodTypeComponent : ComponentBehaviour {

	public FoodType Type;
}
