/*
 * Data-only ECS component holding one integer level.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class SaltyComponent : ComponentBehaviour
{
    public int Level;
}
