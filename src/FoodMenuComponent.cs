/*
 * Data-only ECS component for a menu: reactive closed and ordering flags, a root, an offset and
 * camera targets.
 */
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class FoodMenuComponent : ComponentBehaviour
{
    /// <summary>
    /// Starts closed (true); IsOrdering starts false.
    /// </summary>
    public BoolReactiveProperty IsClosed = new BoolReactiveProperty(true);
    public BoolReactiveProperty IsOrdering = new BoolReactiveProperty();
    public Transform Root;
    public Vector3 Offset;
    public CameraTarget[] CameraTargets;
}
