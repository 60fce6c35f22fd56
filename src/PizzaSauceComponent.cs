/*
 * Holds sauce values; the two ranged fields are limited to 0–1 in the inspector.
 */
using UnityEngine;
using UniRx;
using AlphaECS.Unity;

public class PizzaSauceComponent : ComponentBehaviour {

    [Range(0.0f,1.0f)]
    public float CompletePercentage;

    [Range(0.0f,1.0f)]
    public float BakedColorChangeValue = 0.75f;

    [HideInInspector]
    public float BumpHeight;    
}
