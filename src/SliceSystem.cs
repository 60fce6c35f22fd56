using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using AlphaECS;
using UniRx.Triggers;
using UniRx;
using AlphaECS.Unity;

/// <summary>
/// Turns a stroke across the slicing station's touch areas, while a knife is out, into SliceData: the stroke so far
/// on each drag, and once more with Release when the finger lifts.
/// </summary>
public class SliceSystem : SystemBehaviour
{
    private IGroup cameras;
    private IGroup knives;
    private IGroup interactables;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        cameras = CreateGroup(new HashSet<Type>() { typeof(Camera), typeof(CameraComponent) });
        knives = CreateGroup(new HashSet<Type> { typeof(KnifeComponent), typeof(StageToggle) });
        interactables = CreateGroup(new HashSet<Type> { typeof(InteractableComponent), typeof(LineComponent) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        cameras.OnAdd().CombineLatest(knives.OnAdd(), interactables.OnAdd(), (cameraEntity, knifeEntity, entity) =>
        {
            Camera camera = cameraEntity.GetComponent<Camera>();
            KnifeComponent knifeComponent = knifeEntity.GetComponent<KnifeComponent>();
            InteractableComponent interactableComponent = entity.GetComponent<InteractableComponent>();

            foreach (Transform touchArea in interactableComponent.TouchAreas.Where(t => t != null))
            {
                touchArea.OnDragAsObservable().Select(e => Stroke(camera, knifeComponent.Type.Value, e, false))
                    .Merge(touchArea.OnEndDragAsObservable().Select(e => Stroke(camera, knifeComponent.Type.Value, e, true)))
                    .Where((SliceData data) => data.KnifeType != KnifeType.None)
                    .Subscribe((SliceData data) => EventSystem.Publish(data))
                    .AddTo(Disposer).AddTo(interactableComponent.Disposer);
            }

            return true;
        }).Subscribe().AddTo(Disposer);
    }

    /// <summary>
    /// From where the finger went down to where it is: its ends on screen (Start, End) and just beyond the near plane
    /// (Vertices), and the plane through the camera and both.
    /// </summary>
    private SliceData Stroke(Camera camera, KnifeType knifeType, PointerEventData e, bool release)
    {
        float nearPlane = camera.nearClipPlane + 0.01f;
        Vector3 start = new Vector3(e.pressPosition.x, e.pressPosition.y, nearPlane);
        Vector3 end = new Vector3(e.position.x, e.position.y, nearPlane);
        Vector3[] vertices = new Vector3[] { camera.ScreenToWorldPoint(start), camera.ScreenToWorldPoint(end) };

        return new SliceData()
        {
            Vertices = vertices,
            Start = start,
            End = end,
            Release = release,
            Camera = camera,
            Plane = new Plane(camera.transform.position, vertices[0], vertices[1]),
            KnifeType = knifeType
        };
    }
}
