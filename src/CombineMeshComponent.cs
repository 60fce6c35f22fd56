/*
 * Data-only ECS component holding one layer mask.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class CombineMeshComponent : ComponentBehaviour
{
    public LayerMask layerMask;
}
