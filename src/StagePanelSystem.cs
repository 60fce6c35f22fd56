using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

/// <summary>
/// The stage panel's buttons and Back. While the panel is open it shows Serving where the
/// recipe's next stage is the serving step (Step4) and Next where it is another stage; pressing
/// the one shown moves the recipe on to that stage. The input blocker is up while the panel is
/// shut. Back moves the recipe back its stage's UndoStages entries, and the ingredients put down
/// from an inventory since the stage it returns to go back to their inventories.
/// </summary>
public class StagePanelSystem : SystemBehaviour
{
    [Inject]
    public StageNavigationEntities StageNavigationEntities { get; set; }

    [Inject]
    public InventoryEntities InventoryEntities { get; set; }

    private IGroup stagePanels;
    private IGroup backs;

    private List<(int Stage, InventoryComponent Inventory, RecordIngredientAdd Record)> added = new List<(int, InventoryComponent, RecordIngredientAdd)>();

    private StageNavigationComponent Navigation { get { return StageNavigationEntities.CurrentStageNavigationComponent; } }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        stagePanels = CreateGroup(typeof(StagePanelComponent), typeof(StageToggle));
        backs = CreateGroup(typeof(BackComponent));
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
                var next = isOn ? Navigation.Preference.Stages.ElementAtOrDefault(StageIndex() + 1) : default(StagePreference.StageStep);
                panel.Next.IsOn = next.Step != Step.None && next.Step != Step.Step4;
                panel.Serving.IsOn = next.Step == Step.Step4;
                panel.InputBlocker.raycastTarget = !isOn;
            }).AddTo(Disposer).AddTo(panel.Disposer);

            panel.Next.OnPointerClickAsObservable().Where(_ => panel.Next.IsOn)
                .Merge(panel.Serving.OnPointerClickAsObservable().Where(_ => panel.Serving.IsOn))
                .Subscribe(_ => MoveTo(StageIndex() + 1)).AddTo(Disposer).AddTo(panel.Disposer);
        }).AddTo(Disposer);

        // Each ingredient put down is kept with its stage and the inventory it was taken from, until
        // it is undone or the recipe ends.
        EventSystem.OnEvent<RecordIngredientAdd>().Subscribe(e =>
        {
            var inventory = InventoryEntities.Entities.Select(ie => ie.GetComponent<InventoryComponent>()).FirstOrDefault(i => i.ItemContainer.Value == e.Container);
            added.Add((StageIndex(), inventory, e));
        }).AddTo(Disposer);

        StageNavigationEntities.CurrentStepStage.Where(s => s.Step == Step.None).Subscribe(_ => added.Clear()).AddTo(Disposer);

        backs.OnAdd().Subscribe(entity =>
        {
            var back = entity.GetComponent<BackComponent>();

            back.Toggle.OnPointerClickAsObservable().Subscribe(_ =>
            {
                // Never back past the stage an order starts at (Stages[1]), nor out of the menu.
                var index = StageIndex();
                var earlier = Mathf.Max(1, index - Navigation.Preference.Stages[index].UndoStages);
                if (earlier >= index) return;

                back.IsUndoing.Value = true;
                // The stage returned to is done again, so what was put down there is undone too.
                // The latest first, each in front of its inventory's items, as the drag took them.
                foreach (var undone in added.Where(a => a.Stage >= earlier && a.Record.Target != null).Reverse())
                {
                    var item = undone.Record.Entity.Serialize();
                    undone.Inventory.SerializedItems.Insert(0, item);
                    undone.Inventory.ItemData.Add(item);
                    undone.Inventory.ItemEntities.Add(undone.Record.Entity);
                    undone.Inventory.ItemPrefab.Value = undone.Record.Container.Prefab;
                    EventSystem.Publish(new UndoIngredientEvent(undone.Record.Entity));
                    undone.Record.Target.SetActive(false);
                    EventSystem.Publish(new UndoInventoryEvent(undone.Inventory));
                }
                added.RemoveAll(a => a.Stage >= earlier);
                MoveTo(earlier);
                back.IsUndoing.Value = false;
            }).AddTo(Disposer).AddTo(back.Disposer);
        }).AddTo(Disposer);
    }

    /// <summary>
    /// Where the current recipe's stage is in its stage list.
    /// </summary>
    private int StageIndex()
    {
        var current = Navigation.CurrentStage.Value;
        return Navigation.Preference.Stages.FindIndex(s => s.Step == current.Step && s.Stage == current.Stage);
    }

    private void MoveTo(int index)
    {
        var stage = Navigation.Preference.Stages[index];
        Navigation.CurrentStage.Value = new StepStage(stage.Step, stage.Stage);
    }
}
