/*
 * Prepares container entities. On entry it caches the first and last key times of the Shape curve
 * as Min and Max. It then keeps the container's Plane aligned to its Origin transform, rebuilding
 * it to face Origin.forward through Origin.position whenever that transform's position or rotation
 * changes while the stage toggle is on. A helper collects world-space sample points from a box or
 * mesh collider.
 */
using AlphaECS;
using AlphaECS.Unity;
using UnityEngine;
using System;
using UniRx;
using System.Collections.Generic;

public class ContainerSystem : SystemBehaviour
{
    IGroup Containers;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        Containers = CreateGroup(typeof(ContainerComponent), typeof(StageToggle));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        Containers.OnAdd().Subscribe(entity =>
        {
            var containerComponent = entity.GetComponent<ContainerComponent>();
            var toggle = entity.GetComponent<StageToggle>();

            // Shape must hold at least one key; its first and last keys bound the curve's time
            // range stored as Min and Max.
            containerComponent.Min = containerComponent.Shape.keys[0].time;
            containerComponent.Max = containerComponent.Shape.keys[containerComponent.Shape.length - 1].time;

            RaycastHit hit = new RaycastHit();


            // The transform is polled each frame. A change that happens while the toggle is off is
            // dropped, and the plane is not rebuilt until the value changes again with the toggle
            // on.
            containerComponent.Origin.ObserveEveryValueChanged(x => x.position).Where(_ => toggle.IsOn)
                .Subscribe(x =>
                {
                    containerComponent.Plane = new Plane(containerComponent.Origin.forward, containerComponent.Origin.position);
                })
                .AddTo(Disposer)
                .AddTo(containerComponent.Disposer);

            // Rotation is watched separately because turning in place changes forward without
            // moving position.
            containerComponent.Origin.ObserveEveryValueChanged(x => x.rotation).Where(_ => toggle.IsOn)
                .Subscribe(x =>
                {
                    containerComponent.Plane = new Plane(containerComponent.Origin.forward, containerComponent.Origin.position);
                })
                .AddTo(Disposer)
                .AddTo(containerComponent.Disposer);
        }).AddTo(Disposer);
    }

    /// <summary>
    /// Returns world-space points: the eight corners of a box collider, or 96 vertices from 32
    /// randomly chosen triangles of a mesh collider, where the same triangle may be picked more
    /// than once. Any other collider type yields an empty array.
    /// </summary>
    Vector3[] GetColliderVertexPositions(Collider col)
    {
        List<Vector3> positions = new List<Vector3>();
        if (col as BoxCollider != null)
        {
            BoxCollider b = col as BoxCollider;
            positions.Add(b.transform.TransformPoint(b.center + b.size * 0.5f));
            positions.Add(b.transform.TransformPoint(b.center + new Vector3(b.size.x, b.size.y, -b.size.z) * 0.5f));
            positions.Add(b.transform.TransformPoint(b.center + new Vector3(-b.size.x, b.size.y, -b.size.z) * 0.5f));
            positions.Add(b.transform.TransformPoint(b.center + new Vector3(-b.size.x, b.size.y, b.size.z) * 0.5f));
            positions.Add(b.transform.TransformPoint(b.center + new Vector3(b.size.x, -b.size.y, b.size.z) * 0.5f));
            positions.Add(b.transform.TransformPoint(b.center + new Vector3(b.size.x, -b.size.y, -b.size.z) * 0.5f));
            positions.Add(b.transform.TransformPoint(b.center - b.size * 0.5f));
            positions.Add(b.transform.TransformPoint(b.center + new Vector3(-b.size.x, -b.size.y, b.size.z) * 0.5f));
        }
        else if (col as MeshCollider != null)
        {
            MeshCollider m = col as MeshCollider;
            var verts = m.sharedMesh.vertices;
            var tris = m.sharedMesh.triangles;
            for (int n = 0; n < 32; n++)
            {
                // The integer Random.Range excludes its upper bound, so the triangle number runs
                // from 0 to count − 1, and multiplying by 3 gives that triangle's first index.
                // Example: 12 indices give 4 triangles, so the start index is 0, 3, 6 or 9.
                int index = UnityEngine.Random.Range(0, tris.Length / 3) * 3;
                positions.Add(m.transform.TransformPoint(verts[tris[index]]));
                positions.Add(m.transform.TransformPoint(verts[tris[index + 1]]));
                positions.Add(m.transform.TransformPoint(verts[tris[index + 2]]));
            }
        }
        return positions.ToArray();
    }
}
