/*
 * Data-only ECS component for a juicer: power selector buttons, an absorber, a particle root and a
 * reactive power level.
 */
using UnityEngine;
using UniRx;
using UnityEngine.Serialization;
using AlphaECS;
using AlphaECS.Unity;

public class JuicerComponent : ComponentBehaviour
{
    public PowerSelectorComponent[] PowerButtons;
    public AbsorberComponent Absorber;
    public Transform Particles;
    /// <summary>
    /// Explicitly starts at 0.
    /// </summary>
    public FloatReactiveProperty Power = new FloatReactiveProperty(0f);
}
