/*
 * Serializable particle color description in two modes. The one-color constructor fills all three
 * color slots, and the two-color constructor sets Color equal to the minimum. A concrete reactive
 * wrapper makes the struct observable. The component pairs a particle system array with such a
 * property, hidden from the Inspector and starting at the struct default with all colors zeroed.
 */
using AlphaECS.Unity;
using UniRx;
using System;
using UnityEngine;

[Serializable]
public struct MinMaxGradient
{
    public ParticleSystemGradientMode Mode;
    public Color Color;
    public Color ColorMin;
    public Color ColorMax;

    public MinMaxGradient(Color color)
    {
        Mode = ParticleSystemGradientMode.Color;
        Color = color;
        ColorMin = color;
        ColorMax = color;
    }

    public MinMaxGradient(Color colorMin, Color colorMax)
    {
        Mode = ParticleSystemGradientMode.TwoColors;
        Color = colorMin;
        ColorMin = colorMin;
        ColorMax = colorMax;
    }
}

[Serializable]
public class MinMaxGradientReactiveProperty : ReactiveProperty<MinMaxGradient>
{
    public MinMaxGradientReactiveProperty()
    {
    }

    public MinMaxGradientReactiveProperty(MinMaxGradient initialValue) : base(initialValue)
    {
    }
}

public class ParticleColorComponent : ComponentBehaviour
{
    public ParticleSystem[] Particles;
    [HideInInspector]
    public MinMaxGradientReactiveProperty Color = new MinMaxGradientReactiveProperty();
}
