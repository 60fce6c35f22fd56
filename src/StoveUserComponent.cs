/*
 * Data-only ECS component: a stove transform, a list of heaters and a reactive current heater.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class StoveUserComponent : ComponentBehaviour
{
    public Transform Stove;
    public List<HeaterComponent> Heaters = new List<HeaterComponent>();
    /// <summary>
    /// Created here so subscribers never meet a null property.
    /// </summary>
    public HeaterComponentReactiveProperty CurrentHeater = new HeaterComponentReactiveProperty();
}
