/*
 * Caps the frame rate at 30 and frees unused assets when scene fades begin. Each change of the
 * loading system's fade state to FadingIn calls Resources.UnloadUnusedAssets one frame later.
 * ThrottleFirstFrame(60) drops further fade-ins in the next 60 frames, about two seconds at the 30
 * fps cap.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;

public class ResourceOptimizationSystem : SystemBehaviour
{
    [Inject]
    private StreamSystem StreamSystem;

    [Inject]
    private SceneLoadingSystem SceneLoadingSystem;

    private IGroup Characters;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        Application.targetFrameRate = 30;

        Characters = CreateGroup(
           typeof(ViewComponent),
           typeof(CharacterComponent),
           typeof(WalkerComponent),
           typeof(Animator));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        IPool pool = PoolManager.GetPool();

        SceneLoadingSystem.FadingState.DistinctUntilChanged()
            .Where(state => state == FadeState.FadingIn)
            .ThrottleFirstFrame(60)
            .DelayFrame(1)
            .Subscribe(state =>
            {
                Resources.UnloadUnusedAssets();
            })
            .AddTo(Disposer);
    }
}
