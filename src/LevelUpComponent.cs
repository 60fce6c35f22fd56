/*
 * Data-only ECS component with one reactive integer level.
 */
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class LevelUpComponent : ComponentBehaviour
{
    public IntReactiveProperty Level = new IntReactiveProperty();
}
