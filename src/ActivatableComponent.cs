/*
 * Data-only ECS component holding two delays, one for enabling and one for disabling.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class ActivatableComponent : ComponentBehaviour
{
    public float EnableDelay;
    public float DisableDelay;
}
