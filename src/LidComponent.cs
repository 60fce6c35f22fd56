/*
 * Data-only ECS component with a reactive open flag that starts false.
 */
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class LidComponent : ComponentBehaviour
{
    public BoolReactiveProperty IsOpen = new BoolReactiveProperty();
}
