/*
 * Data-only ECS component: reactive temperature with heating and cooling speeds and a maximum.
 */
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class TemperatureComponent : ComponentBehaviour
{
    public FloatReactiveProperty Temperature;
    /// <summary>
    /// Defaults: heating 1, cooling 0.2, maximum 1.
    /// </summary>
    public float HeatingSpeed = 1;
    public float CoolingSpeed = 0.2f;
    public float MaxTemperature = 1f;
}
