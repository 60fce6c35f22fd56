/*
 * Carries one PizzaState value handed to the constructor.
 */
using UnityEngine;

public class PizzaDoneEvent
{
    public PizzaState State;
    
    public PizzaDoneEvent(PizzaState state)
    {
        State = state;
    }
}
