/*
 * Lets the player drag each sponge across a horizontal plane and rub out the visible dirt spots on
 * the tablecloth. Setup waits for the camera from StreamSystem, because every handler converts
 * between screen and world through it. Each sponge then gets a pointer-down handler and a drag
 * handler that share per-sponge state: the grab offset, the drag plane and the chosen tablecloth.
 * That state is filled on pointer down, so a drag relies on a press having come first. Wiping the
 * last spots sets the tablecloth's IsDirty to false, which TableclothSystem answers with its
 * cleanup effect.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using EventSystem = AlphaECS.EventSystem;

public class SpongeSystem : SystemBehaviour
{
    [Inject] StreamSystem StreamSystem { get; set; }
    IGroup tableClothGroup;
    IGroup dirtSpotGroup;
    IGroup spongeGroup;
    Camera MainCamera;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        tableClothGroup = CreateGroup(typeof(TableclothComponent));
        spongeGroup = CreateGroup(typeof(SpongeComponent), typeof(ViewComponent));
        dirtSpotGroup = CreateGroup(typeof(DirtSpotComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // FirstOrDefault takes only the first camera entity, so the sponge handlers below are
        // wired once.
        StreamSystem.CameraReady.FirstOrDefault()
            .Subscribe(entity =>
            {
                MainCamera = entity.GetComponent<Camera>();
                DependenciesLoaded();
            })
            .AddTo(Disposer);
    }

    void DependenciesLoaded()
    {
        spongeGroup.OnAdd().Subscribe(entity =>
        {
            var sponge = entity.GetComponent<SpongeComponent>();
            var view = entity.GetComponent<ViewComponent>();
            // Only the first transform of the view is dragged and tested; if it is null, this
            // sponge gets no handlers.
            var spongeTransform = view.Transforms[0];

            if (spongeTransform == null) return;

            // These locals are captured by both handlers below and shared per sponge: pointer down
            // writes them and drag reads them.
            var plane = new Plane();
            var offset = Vector2.zero;
            TableclothComponent tablecloth = null;

            // Each subscription is added to the system's and the view's disposers, so it ends when
            // either one is disposed.
            spongeTransform.OnPointerDownAsObservable().Subscribe(e =>
            {
                if (sponge.IsActive == false) return;

                // The offset keeps the grab point under the finger: sponge at screen (400,300) and
                // pointer at (410,290) give offset (-10,10).
                var basePoint = MainCamera.WorldToScreenPoint(spongeTransform.position);
                offset = new Vector2(basePoint.x, basePoint.y) - e.position;
                plane = new Plane(Vector3.up, spongeTransform.position);
                // The pool is rebuilt on every press from the current dirt-spot entities, taking
                // the first view transform of each.
                tablecloth = tableClothGroup.Entities.Select(en => en.GetComponent<TableclothComponent>()).FirstOrDefault();
                tablecloth.DirtySpotsPool = dirtSpotGroup.Entities.Select(i => i.GetComponent<ViewComponent>().Transforms[0].gameObject).ToList();
            })
            .AddTo(Disposer)
            .AddTo(view.Disposer);

            spongeTransform.OnDragAsObservable().Subscribe(e =>
            {
                if (sponge.IsActive == false) return;

                var position = e.position + offset;
                // The offset pointer is cast from the near clip plane onto the horizontal plane
                // through the sponge's height at press time.
                var ray = MainCamera.ScreenPointToRay(new Vector3(position.x, position.y, MainCamera.nearClipPlane));
                var dist = 0f;
                var addedPosition = spongeTransform.position;

                // If the ray misses the plane, the sponge's current position is used.
                if (plane.Raycast(ray, out dist))
                {
                    addedPosition = (ray.origin + dist * ray.direction);
                }

                var hit = new RaycastHit();

                // Casts down from one unit above the target, up to ten units, against SpongeMask
                // only.
                if (Physics.Raycast(addedPosition + new Vector3(0, 1, 0), Vector3.down, out hit, 10, LayerMaskUtilities.SpongeMask))
                {
                    addedPosition.y = hit.transform.position.y;

                    // A hit on the sprite layer counts as touching a dirt spot, which is hidden at
                    // once.
                    if (hit.transform.gameObject.layer == LayerUtilities.SpriteLayer)
                    {
                        hit.transform.gameObject.SetActive(false);
                        var activeCount = 0;
                        foreach (var g in tablecloth.DirtySpotsPool)
                        {
                            if (g.activeSelf)
                            {
                                activeCount++;
                            }
                        }
                        // With 8 spots and 1 still active, 1/8 = 0.125 passes the test below, so
                        // the remaining spots are hidden and the cloth is marked clean.
                        var activeFraction = (float)activeCount / tablecloth.DirtySpotsPool.Count;

                        if (activeFraction <= 0.125f)
                        {
                            foreach (var g in tablecloth.DirtySpotsPool)
                            {
                                g.SetActive(false);
                            }
                            tablecloth.GetComponent<DirtComponent>().IsDirty.Value = false;
                        }
                    }
                }
                else
                {
                    // With nothing under it, the sponge is lifted 0.3 and its particle systems
                    // stop.
                    addedPosition.y += 0.3f;

                    foreach (var p in sponge.SpongeParticles)
                    {
                        if (p.isPlaying)
                        {
                            p.Stop();
                        }
                    }
                }

                var area = tablecloth.ConstrainArea;

                // Each axis is clamped to the area's transform position plus or minus its bounds
                // extents, keeping the sponge over the cloth area.
                var x = Mathf.Clamp(addedPosition.x, area.transform.position.x - area.bounds.extents.x, area.transform.position.x + area.bounds.extents.x);
                var y = Mathf.Clamp(addedPosition.y, area.transform.position.y - area.bounds.extents.y, area.transform.position.y + area.bounds.extents.y);
                var z = Mathf.Clamp(addedPosition.z, area.transform.position.z - area.bounds.extents.z, area.transform.position.z + area.bounds.extents.z);
                addedPosition = new Vector3(x, y, z);

                spongeTransform.position = addedPosition;
            })
            .AddTo(Disposer)
            .AddTo(view.Disposer);
        })
        .AddTo(Disposer);
    }

}
