/*
 * Declares a serializable reactive wrapper for PizzaState, and a pizza component that links that
 * state to its dough, sauce and roller components.
 */
using UnityEngine;
using UniRx;
using AlphaECS.Unity;
using System;

[System.Serializable]
public class PizzaStateReactiveProperty : ReactiveProperty<PizzaState>{

	public PizzaStateReactiveProperty(){
		
	}
	
	public PizzaStateReactiveProperty(PizzaState initialValue) : base(initialValue)	{
	}
}

public class PizzaComponent : ComponentBehaviour {

    
    public PizzaStateReactiveProperty State;
    public DoughComponent PizzaDough;
    public PizzaSauceComponent PizzaSauce;
    public PizzaRollerComponent PizzaRoller;
}
