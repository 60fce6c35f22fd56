/*
 * Holds three transforms for the roller's rotation, position and scale.
 */
using UnityEngine;
using AlphaECS.Unity;

public class PizzaRollerComponent : ComponentBehaviour {

    public Transform Rotation;
	public Transform Position;
	public Transform Scale;	
}
