/*
 * Data-only ECS component: a reactive hinting flag, starting false, and one camera target tag.
 */
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class OpenKitchenHintComponent : ComponentBehaviour
{
    public BoolReactiveProperty IsHinting = new BoolReactiveProperty();
    public CameraTargetTag Tag;
}
