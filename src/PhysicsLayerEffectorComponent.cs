/*
 * Data-only ECS component holding one layer mask.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class PhysicsLayerEffectorComponent : ComponentBehaviour
{
    public LayerMask Layers;
}
