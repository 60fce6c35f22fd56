/*
 * Drives screen effects on the first camera entity that has a view, a Camera and a
 * CameraVFXComponent. A CameraVFXEvent only writes its effect into the component's VFX property,
 * and a second subscription on that property starts the work. For each new value other than None,
 * it kills the running tween and starts a shake or a mask fade. When the tween finishes it sets
 * VFX back to None. Dispose asks the bound camera for a fade-in.
 */
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using UniRx;

public class CameraVFXSystem : SystemBehaviour
{
    /// <summary>
    /// Kept in a field so Dispose can still reach the bound camera after the subscriptions in
    /// OnEnable are set up.
    /// </summary>
    private CameraVFXComponent MainCameraVFX;
    private IGroup Cameras;

    public CameraVFXSystem()
    {
    }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        this.Cameras = base.CreateGroup(new System.Type[] { typeof(ViewComponent), typeof(UnityEngine.Camera), typeof(CameraVFXComponent) });
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // First() binds only the first camera added, so MainCameraVFX and every subscription below
        // belong to that one entity.
        this.Cameras.OnAdd().First<IEntity>().Subscribe(delegate (IEntity entity) {
            ViewComponent view = entity.GetComponent<ViewComponent>();
            UnityEngine.Transform targetTransform = view.Transforms[0];
            CameraVFXComponent vfxComponent = entity.GetComponent<CameraVFXComponent>();
            MainCameraVFX = vfxComponent;
            // Shared by every effect on this camera, so a new effect stops the previous one
            // instead of running alongside it.
            Tweener tweener = null;
            base.EventSystem.OnEvent<CameraVFXEvent>().Subscribe(delegate (CameraVFXEvent e) {
                vfxComponent.VFX.Value = e.VFX;
            }).AddTo(base.Disposer).AddTo(view.Disposer);

            (from a in vfxComponent.VFX.DistinctUntilChanged<CameraVFX>()
             where a != CameraVFX.None
             select a).Subscribe(delegate (CameraVFX e) {
                 if (tweener != null)
                 {
                     tweener.Kill(false);
                 }
                 switch (e)
                 {
                     case CameraVFX.Shake:
                         // DOTween shake with vibrato 100, randomness 90°, no snapping and
                         // fade-out on, moving the view's first transform.
                         tweener = targetTransform.DOShakePosition(vfxComponent.ShakeDuration, vfxComponent.ShakeStrength, 100, 90f, false, true);
                         break;

                     case CameraVFX.FadeIn:
                         tweener = vfxComponent.CameraMask.DOFade(1f, vfxComponent.FadeDuration);
                         break;

                     case CameraVFX.FadeOut:
                         tweener = vfxComponent.CameraMask.DOFade(0f, vfxComponent.FadeDuration);
                         break;
                 }
                 // Resetting to None lets DistinctUntilChanged pass the same effect again later,
                 // and the None filter above means the reset itself starts nothing.
                 tweener.OnComplete<Tweener>(delegate ()
                 {
                     vfxComponent.VFX.Value = CameraVFX.None;
                 }); ;
             }).AddTo(base.Disposer).AddTo(view.Disposer);
        }).AddTo(base.Disposer);
    }

    public override void Dispose()
    {
        base.Dispose();
        // Skipped when no camera entity was ever added.
        if (this.MainCameraVFX != null)
        {
            this.MainCameraVFX.VFX.Value = CameraVFX.FadeIn;
        }
    }
}
