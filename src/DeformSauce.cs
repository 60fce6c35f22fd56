/*
 * Plain data holder with no behaviour: it carries a target sauce component, hit and vertex
 * positions, several float settings, a vertex count, a height map and a reactive option.
 */
using UnityEngine;
using System;
using UniRx;

public class DeformSauce
{
    public DeformableSauceComponent DeformableSauceComponent;
    public Vector3 HitPoint;
    public Vector3 Vertice;
    public Vector2 HitVector2;
    public float Range;
    public float Coefficient;
    public float Incresement;
    public float Dist;
    public float InverseBumpRange;
    public int VertexCount;
    public float[] HeighMap;
    public ReactiveProperty<DeformableSauceSystem.DeformableSauceOption> Option;
}
