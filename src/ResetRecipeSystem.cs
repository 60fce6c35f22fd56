/*
 * Shows a reset-recipes panel when the camera targets the overview while a recipe is partway
 * through. It resets every stage navigator when the panel's button is confirmed or a food menu
 * opens. Resetting puts each navigator at Step.None and Stage.Stage1, the state
 * RecipeSelectionSystem requires before its selection can move to another recipe. The button needs
 * two presses: the first arms IsConfirming and the second performs the reset.
 */
using System.Linq;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using Zenject;
using AlphaECS;

public class ResetRecipeSystem : SystemBehaviour
{
    [Inject]
    public CameraEntities Cameras { get; set; }

    [Inject]
    public StreamSystem StreamSystem { get; set; }

    public StageToggle ResetRecipeButtonPanelToggle;
    public ConfirmableButtonComponent ResetRecipeButton;
    private CameraComponent Camera;
    private IGroup stageNavigators;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        stageNavigators = CreateGroup(typeof(StageNavigationComponent));
        // The panel starts hidden until the camera handler decides otherwise.
        ResetRecipeButtonPanelToggle.isOn.Value = false;
    }

    public override void OnEnable()
    {
        base.OnEnable();

        Cameras.OnAdd()
            .Subscribe(entity =>
            {
                Camera = entity.GetComponent<CameraComponent>();
                // Each distinct camera target is evaluated one frame after it changes.
                Camera.CameraTarget
                     .DistinctUntilChanged()
                     .DelayFrame(1)
                     .Subscribe(target =>
                {
                    // A navigator counts as active only at Stage.Stage1 with Step2 or Step3; the
                    // first such one is taken.
                    var activeNavigator = stageNavigators.Entities.Select(e => e.GetComponent<StageNavigationComponent>()).Where(snc =>
                    {
                        var currentStage = snc.CurrentStage.Value;
                        return (currentStage.Step == Step.Step2 && currentStage.Stage == Stage.Stage1) || (currentStage.Step == Step.Step3 && snc.CurrentStage.Value.Stage == Stage.Stage1);
                    }).FirstOrDefault();
                    if(activeNavigator == null)
                    {
                        ResetRecipeButtonPanelToggle.isOn.Value = false;
                        return;
                    }
                    // With an active navigator, a target of type Overview shows the panel, while a
                    // null target or any other type hides it.
                    ResetRecipeButtonPanelToggle.isOn.Value = target != null && target.Type.Equals(CameraTargetTag.Overview);
                }).AddTo(Disposer);
            })
            .AddTo(Disposer);

        // A press comes from a click or from the confirm toggle switching on; false values from
        // the toggle are filtered out.
        ResetRecipeButton
            .OnPointerClickAsObservable()
            .Select(_ => true)
            .Merge(ResetRecipeButton.ConfirmableToggle.isOn.DistinctUntilChanged())
            .Where(b => b)
            .Subscribe(unused =>
            {
                // On the first press IsConfirming is false, so it only flips to true; on the
                // second it is true, so the recipes reset and it flips back to false.
                if (ResetRecipeButton.IsConfirming.Value)
                {
                    ResetRecipes();
                }
                ResetRecipeButton.IsConfirming.Value = !ResetRecipeButton.IsConfirming.Value;

                // Turning the toggle off on the next frame lets its DistinctUntilChanged stream
                // see false, so a later switch to true counts as a new press.
                Observable.NextFrame()
                        .Where(_ => ResetRecipeButton.ConfirmableToggle.IsOn)
                        .Subscribe(_ => { ResetRecipeButton.ConfirmableToggle.IsOn = false; })
                        .AddTo(Disposer)
                        .AddTo(ResetRecipeButton.Disposer);
            })
            .AddTo(Disposer);

        // Opening a food menu resets all recipes with no confirmation step.
        StreamSystem.FoodMenuOpened
            .Subscribe(_ => ResetRecipes())
            .AddTo(Disposer);
    }

    private void ResetRecipes()
    {
        ResetRecipeButtonPanelToggle.IsOn = false;
        foreach (var entity in stageNavigators.Entities)
        {
            var stageNavigator = entity.GetComponent<StageNavigationComponent>();
            stageNavigator.CurrentStage.Value = new StepStage(Step.None, Stage.Stage1);
        }
    }
}
