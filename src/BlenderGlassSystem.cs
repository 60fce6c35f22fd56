/*
 * Keeps a blender glass's material in step with its glass component. When an entity with the glass
 * component, a mesh renderer and a view joins the group, the material's current alpha is read into
 * the component once. After that, every frame, the component's texture offset and alpha are pushed
 * back onto the material at that index. The per-frame work runs only while the glass is on, the
 * index is in range and the first view transform's object is active.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;

public class BlenderGlassSystem : SystemBehaviour
{
    private IGroup glasses;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        glasses = CreateGroup(new System.Collections.Generic.HashSet<System.Type>
        {
            typeof(BlenderGlassComponent),
            typeof(UnityEngine.MeshRenderer),
            typeof(AlphaECS.Unity.ViewComponent)
        });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        glasses.OnAdd().Subscribe(entity =>
        {
            var blenderGlass = entity.GetComponent<BlenderGlassComponent>();
            var meshRenderer = entity.GetComponent<UnityEngine.MeshRenderer>();
            var viewComponent = entity.GetComponent<AlphaECS.Unity.ViewComponent>();

            // An index at or past the material count skips the initial read, leaving Alpha as it
            // was; e.g. Index 2 on a renderer with two materials.
            if (blenderGlass.Index < meshRenderer.materials.Length)
                blenderGlass.Alpha = meshRenderer.materials[blenderGlass.Index].color.a;

            // The per-frame subscription is disposed by either the system's Disposer or the glass
            // component's Disposer, whichever is disposed first.
            Observable.EveryUpdate()
                .Where(_ => blenderGlass.IsOn && blenderGlass.Index < meshRenderer.materials.Length && viewComponent.Transforms[0].gameObject.activeSelf)
                .Subscribe(_ =>
                {
                    // Comparing first means the material is written only when the component's
                    // value differs from what it already shows.
                    if (meshRenderer.materials[blenderGlass.Index].mainTextureOffset != blenderGlass.Offset)
                        meshRenderer.materials[blenderGlass.Index].mainTextureOffset = blenderGlass.Offset;

                    if (meshRenderer.materials[blenderGlass.Index].color.a != blenderGlass.Alpha)
                    {
                        var color = meshRenderer.materials[blenderGlass.Index].color;
                        color = new UnityEngine.Color(color.r, color.g, color.b, blenderGlass.Alpha);
                        meshRenderer.materials[blenderGlass.Index].color = color;
                    }
                }).AddTo(Disposer).AddTo(blenderGlass.Disposer);
        }).AddTo(Disposer);
    }
}
