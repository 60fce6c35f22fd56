/*
 * Data-only ECS component: a reactive star count and an award progress reference.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class MichelinStarComponent : ComponentBehaviour
{
    public IntReactiveProperty Amount;
    public AwardProgress FXTrigger;
}
