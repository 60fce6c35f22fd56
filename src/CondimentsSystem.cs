/*
 * Opens and closes condiment boxes. Each box's toggle state drives the Animator's IsOpen flag, and
 * a stage navigation event that arrives while the camera is idle switches off any box left open.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

public class CondimentsSystem : SystemBehaviour
{
    private IGroup CondimentBoxEntities;
    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        CondimentBoxEntities = CreateGroup(typeof(CondimentBoxComponent), typeof(StageToggle), typeof(Animator));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        CondimentBoxEntities.OnAdd().Subscribe(entity =>
        {
            var toggle = entity.GetComponent<StageToggle>();
            var animator = entity.GetComponent<Animator>();

            toggle.isOn.DistinctUntilChanged().Subscribe((bool b) => animator.SetBool(AnimatorParameters.IsOpen, b)).AddTo(Disposer).AddTo(toggle.Disposer);
            // Only open boxes react, and only when the event reports CameraState.Idle; other
            // camera states leave the box open.
            EventSystem.OnEvent<StageNavigationEvent>().Where(e => toggle.IsOn && e.CameraState == CameraState.Idle).Subscribe(_ =>
            {
                toggle.IsOn = false;
            }).AddTo(Disposer).AddTo(toggle.Disposer);
        }).AddTo(Disposer);
    }
}
