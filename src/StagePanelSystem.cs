using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using Zenject;

/// <summary>
/// The stage panel's buttons. While the panel is open it shows Serving where the recipe's next
/// stage is the serving step (Step4) and Next where it is another stage; pressing the one shown
/// moves the recipe on to that stage. The input blocker is up while the panel is shut.
/// </summary>
public class StagePanelSystem : SystemBehaviour
{
    [Inject]
    public StageNavigationEntities StageNavigationEntities { get; set; }

    private IGroup stagePanels;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        stagePanels = CreateGroup(typeof(StagePanelComponent), typeof(StageToggle));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        stagePanels.OnAdd().Subscribe(entity =>
        {
            var panel = entity.GetComponent<StagePanelComponent>();
            var toggle = entity.GetComponent<StageToggle>();

            // A shut panel, or a last stage with nothing after it, shows neither button.
            toggle.isOn.Subscribe(isOn =>
            {
                var next = isOn ? NextStage() : default(StagePreference.StageStep);
                panel.Next.IsOn = next.Step != Step.None && next.Step != Step.Step4;
                panel.Serving.IsOn = next.Step == Step.Step4;
                panel.InputBlocker.raycastTarget = !isOn;
            }).AddTo(Disposer).AddTo(panel.Disposer);

            panel.Next.OnPointerClickAsObservable().Where(_ => panel.Next.IsOn)
                .Merge(panel.Serving.OnPointerClickAsObservable().Where(_ => panel.Serving.IsOn))
                .Subscribe(_ =>
                {
                    var next = NextStage();
                    StageNavigationEntities.CurrentStageNavigationComponent.CurrentStage.Value = new StepStage(next.Step, next.Stage);
                }).AddTo(Disposer).AddTo(panel.Disposer);
        }).AddTo(Disposer);
    }

    /// <summary>
    /// The entry after the current recipe's stage in its stage list (default when there is none).
    /// </summary>
    private StagePreference.StageStep NextStage()
    {
        var navigation = StageNavigationEntities.CurrentStageNavigationComponent;
        var current = navigation.CurrentStage.Value;
        return navigation.Preference.Stages.SkipWhile(s => s.Step != current.Step || s.Stage != current.Stage).Skip(1).FirstOrDefault();
    }
}
