/*
 * Data-only ECS component holding one integer level threshold.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class LevelRequirementComponent : ComponentBehaviour
{
    public int RequiredLevel;
}
