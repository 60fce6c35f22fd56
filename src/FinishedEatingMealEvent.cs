/*
 * Each instance creates its own BoolReactiveProperty, IsBlocked, which starts false.
 */
using UniRx;
using UnityEngine;

public class FinishedEatingMealEvent
{
	public BoolReactiveProperty IsBlocked = new BoolReactiveProperty();
}
