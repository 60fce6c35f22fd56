/*
 * Holds a lettuce's observable selection flag, highlight color, leaf transforms, a pick force and
 * a RotateDegree that defaults to 72.
 */
using UnityEngine;
using AlphaECS.Unity;
using System.Collections.Generic;
using UniRx;

public class LettuceComponent : ComponentBehaviour {
    public BoolReactiveProperty IsSelected;

    public Color HighlightColor = new Color(1f, 1f, 1f, 1f);
    public List<Transform> Leaves; // Read Only
    public float PickForce = 100f;
    public float RotateDegree = 72f;
}
