/*
 * Shows the exit panel while the camera targets the table and runs a two-press confirmable exit.
 * The first press arms confirmation. The second press clears the stream system's recipe values,
 * publishes an unload event for each scene that SceneUtilities lists for the open-kitchen and
 * recipe setups against the intro setup, and loads the intro setup's first scene.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using Zenject;

public class ExitRestaurantSystem : SystemBehaviour {

    public StageToggle ExitButtonPanelToggle;
    public ConfirmableButtonComponent ExitButton;
    public MultiSceneSetup IntroSetup;
    public MultiSceneSetup OpenKitchenSetup;
    public MultiSceneSetup RecipeSetup;

    private CameraComponent Camera;

    [Inject] public StreamSystem StreamSystem { get; set; }
    [Inject] public CameraEntities Cameras { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);
    }

    public override void OnEnable() {
        base.OnEnable();
        // The scene list is computed once, on enable. Duplicates between the two lists are kept.
        var scenesToUnload = SceneUtilities.GetScenesToUnload(OpenKitchenSetup, IntroSetup).ToList();
        scenesToUnload.AddRange(SceneUtilities.GetScenesToUnload(RecipeSetup, IntroSetup).ToList());

        Cameras.OnAdd().Subscribe((entity) => {
            Camera = entity.GetComponent<CameraComponent>();
            Camera.CameraTarget.DistinctUntilChanged().DelayFrame(1).Subscribe((target) => {
                // Applied one frame after each target change. The panel is on only for the Table
                // target.
                ExitButtonPanelToggle.isOn.Value = target.Type == CameraTargetTag.Table;
            }).AddTo(Disposer);
        }).AddTo(Disposer);

        // Exit Button behavior
        ExitButton.OnPointerClickAsObservable().Select(_ => true)
            .Merge(ExitButton.ConfirmableToggle.isOn.DistinctUntilChanged())
            .Where(b => b)
            .Subscribe((unused) => {
                // Both a click and the toggle turning on arrive here. The first press finds
                // IsConfirming false and only flips it to true. The next press performs the exit
                // and flips it back.
                if (ExitButton.IsConfirming.Value) {
                    StreamSystem.RecipeStartedAndFaded.Value = null;
                    StreamSystem.RecipeRestartedAndFaded.Value = null;
                    StreamSystem.RecipeCompletedAndFaded.Value = null;

                    foreach (var scene in scenesToUnload) {
                        EventSystem.Publish(new UnloadSceneEvent(scene));
                    } 
                    EventSystem.Publish(new LoadSceneEvent((IntroSetup.Setups[0].path)));
                }
                ExitButton.IsConfirming.Value = !ExitButton.IsConfirming.Value;
                // Reset confirm button on frame delay.
                Observable.NextFrame().Where(_ => ExitButton.ConfirmableToggle.IsOn).Subscribe(_ => {
                    // Clears the toggle a frame later so that the next toggle-on is a new value
                    // that DistinctUntilChanged lets through.
                    ExitButton.ConfirmableToggle.IsOn = false;
                }).AddTo(Disposer).AddTo(ExitButton.Disposer);
            }).AddTo(Disposer);

        // The panel starts visible until the first camera target arrives.
        ExitButtonPanelToggle.isOn.Value = true;
    }
}
