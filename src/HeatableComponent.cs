using UniRx;
using AlphaECS.Unity;

/// <summary>
/// How far a food is cooked.
/// </summary>
public class HeatableComponent : ComponentBehaviour
{
	public FloatReactiveProperty CookedPercent;
}
