/*
 * Holds the cream pouring speed, which is 0.1 by default.
 */
using AlphaECS.Unity;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class PourCreamComponent : ComponentBehaviour
{
    public float Speed = 0.1f;
}
