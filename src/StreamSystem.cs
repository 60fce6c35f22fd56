using System;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DRATEREX.Base;
using DRATEREX.Base.GameSettings;
using UniRx;
using Zenject;

/// <summary>
/// The streams the systems wait on, built from what the game publishes and holds.
/// </summary>
public class StreamSystem : SystemBehaviour
{
    [Inject]
    CameraEntities CameraEntities { get; set; }

    [Inject]
    StageNavigationEntities StageNavigationEntities { get; set; }

    IGroup Customers;

    /// <summary>
    /// The recipe entity once it has started, been restarted (back to Step.None) or completed (on to
    /// Step4) and the camera has then settled; null when cleared.
    /// </summary>
    public ReactiveProperty<IEntity> RecipeStartedAndFaded = new ReactiveProperty<IEntity>();
    public ReactiveProperty<IEntity> RecipeRestartedAndFaded = new ReactiveProperty<IEntity>();
    public ReactiveProperty<IEntity> RecipeCompletedAndFaded = new ReactiveProperty<IEntity>();

    /// <summary>
    /// Each camera entity, now or once it joins.
    /// </summary>
    public IObservable<IEntity> CameraReady { get { return CameraEntities.OnAdd(); } }

    /// <summary>
    /// The camera on each change of its state, once it has a target.
    /// </summary>
    public IObservable<CameraComponent> CameraStream
    {
        get
        {
            return CameraReady.Select(e => e.GetComponent<CameraComponent>())
                .SelectMany(cc => cc.State.Where(_ => cc.CameraTarget.Value != null).Select(_ => cc));
        }
    }

    public IObservable<CameraTarget> CameraTargetStream
    {
        get { return CameraReady.SelectMany(e => e.GetComponent<CameraComponent>().CameraTarget).Where(t => t != null); }
    }

    public IObservable<StageNavigationEvent> ProgressionStream { get { return EventSystem.OnEvent<StageNavigationEvent>(); } }

    /// <summary>
    /// The stage navigation entity on each change of its stage.
    /// </summary>
    public IObservable<IEntity> StageStream
    {
        get { return StageNavigationEntities.OnAdd().SelectMany(e => e.GetComponent<StageNavigationComponent>().CurrentStage.DistinctUntilChanged().Select(_ => e)); }
    }

    public IObservable<KnifeChangedEvent> KnifeChangingStream { get { return EventSystem.OnEvent<KnifeChangedEvent>(); } }
    public IObservable<OvenToolChangedEvent> OvenToolStream { get { return EventSystem.OnEvent<OvenToolChangedEvent>(); } }
    public IObservable<BBQToolChangedEvent> BBQToolStream { get { return EventSystem.OnEvent<BBQToolChangedEvent>(); } }
    public IObservable<CookerUnitChangedEvent> CookerUnitStream { get { return EventSystem.OnEvent<CookerUnitChangedEvent>(); } }
    public IObservable<MichelinStarAwardEvent> MichelinStarAwardStream { get { return EventSystem.OnEvent<MichelinStarAwardEvent>(); } }
    public IObservable<FinishedEatingMealEvent> FeedingCompleted { get { return EventSystem.OnEvent<FinishedEatingMealEvent>(); } }

    public IObservable<SettingsDataChangedEvent> VeggieModeStream
    {
        get { return EventSystem.OnEvent<SettingsDataChangedEvent>().Where(e => e.Type == DPGameSettingsModuleType.VeggieMode); }
    }

    public IObservable<EnablerPreferenceChangedEvent> FoodMenuOpened
    {
        get
        {
            return EventSystem.OnEvent<EnablerPreferenceChangedEvent>()
                .Where(evt => evt.Preference.Value != null && evt.Preference.Value.Enablables.Any(ec => ec.Type == EnablableType.FoodMenu && ec.Command == AnimatorCommands.Maximizing));
        }
    }

    /// <summary>
    /// DPBase now and each time it launches its utilities and modules.
    /// </summary>
    public IObservable<DPBase> UtilitiesAndModulesStream
    {
        get
        {
            return Observable.FromEvent(h => DPBase.Instance.UtilitiesAndModulesLaunched += h, h => DPBase.Instance.UtilitiesAndModulesLaunched -= h)
                .Select(_ => DPBase.Instance).StartWith(() => DPBase.Instance);
        }
    }

    /// <summary>
    /// A data proxy each time its HasUnlocked changes.
    /// </summary>
    public IObservable<DataProxy> DataProxyStream
    {
        get { return IAPListener.DataProxies.Concat(IAPListener.CompositeDataProxies).Select(dp => dp.HasUnlocked.Skip(1).Select(_ => dp)).Merge(); }
    }

    public IObservable<IntroAudioEvent> IntroAudioStream { get { return EventSystem.OnEvent<IntroAudioEvent>(); } }
    public IObservable<LoadSceneEvent> LoadSceneStream { get { return EventSystem.OnEvent<LoadSceneEvent>(); } }

    /// <summary>
    /// Each customer entity as it starts ordering.
    /// </summary>
    public IObservable<IEntity> CustomerStream
    {
        get
        {
            return Customers.OnAdd()
                .SelectMany(e => e.GetComponent<CharacterComponent>().State.Where(s => s == CharacterState.Ordering).Select(_ => e));
        }
    }

    /// <summary>
    /// The dish can be fed: the current recipe is at Step4 and every camera is idle.
    /// </summary>
    public bool FoodReady
    {
        get
        {
            return StageNavigationEntities.CurrentStepStage.Value.Step == Step.Step4
                && CameraEntities.Entities.All(e => e.GetComponent<CameraComponent>().State.Value == CameraState.Idle);
        }
    }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        Customers = CreateGroup(typeof(CustomerComponent), typeof(CharacterComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        StageNavigationEntities.OnAdd().Subscribe(entity =>
        {
            entity.GetComponent<StageNavigationComponent>().CurrentStage.DistinctUntilChanged().Pairwise().Subscribe(pair =>
            {
                var stream = pair.Previous.Step == Step.None && pair.Current.Step != Step.None ? RecipeStartedAndFaded
                    : pair.Previous.Step != Step.None && pair.Current.Step == Step.None ? RecipeRestartedAndFaded
                    : pair.Previous.Step != Step.Step4 && pair.Current.Step == Step.Step4 ? RecipeCompletedAndFaded : null;
                if (stream == null) return;

                // Reported when the camera move that the stage change starts has ended.
                CameraStream.SkipWhile(cc => cc.State.Value != CameraState.Transitioning).First(cc => cc.State.Value == CameraState.Idle)
                    .Subscribe(_ => stream.SetValueAndForceNotify(entity)).AddTo(Disposer);
            }).AddTo(Disposer);
        }).AddTo(Disposer);
    }
}
