/*
 * A non-generic, serializable ReactiveProperty of HeaterComponent; HeatableComponent.Heater holds
 * one.
 */
using UniRx;

[System.Serializable]
public class HeaterComponentReactiveProperty : ReactiveProperty<HeaterComponent>
{
	public HeaterComponentReactiveProperty()
	{}

	public HeaterComponentReactiveProperty(HeaterComponent initialValue) : base(initialValue)
	{}
}
