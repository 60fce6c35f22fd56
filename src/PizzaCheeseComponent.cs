/*
 * Empty component with no data; an entity having it is the only information it gives.
 */
using UnityEngine;
using AlphaECS.Unity;

public class PizzaCheeseComponent : ComponentBehaviour {
}
