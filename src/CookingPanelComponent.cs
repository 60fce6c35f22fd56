/*
 * Data-only ECS component pointing at one transform.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class CookingPanelComponent : ComponentBehaviour
{
    public Transform TappableArea;
}
