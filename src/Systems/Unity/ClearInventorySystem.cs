/*
 * Empties every inventory when a dish is finished, when the step stage returns to None, or when
 * data is reset. The three events are merged into a single trigger. For each inventory entity, any
 * spawned item container is destroyed along with its pieces' views, and the item data is cleared.
 */
namespace Systems.Unity
{
  using System.Linq;
  using AlphaECS.Unity;
  using AlphaECS;
  using UniRx;
  using UnityEngine;
  using Zenject;

  public class ClearInventorySystem : SystemBehaviour
  {
    [Inject]
    private InventoryEntities InventoriesEntities { get; set; }

    public override void Initialize(AlphaECS.IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, AlphaECS.GroupFactory groupFactory)
    {
      base.Initialize(eventSystem, poolManager, groupFactory);
    }

    public override void OnEnable()
    {
      base.OnEnable();

      this.EventSystem.OnEvent<FinishedEatingDishEvent>().Select((_)=> true).Merge(
      this.EventSystem.OnEvent<StepStageChangedEvent>().Where(e => e.State.Step == Step.None).Select((_)=> true)).Merge(
      this.EventSystem.OnEvent<ResetDataEvent>().Select((_)=> true))
      .Subscribe((a) =>
      {
        for (int i = 0; i < this.InventoriesEntities.Entities.Count; ++i)
        {
          InventoryComponent inventory = this.InventoriesEntities.Entities[i].GetComponent<InventoryComponent>();

          // Only containers that exist and have a Prefab are destroyed. The data below is cleared
          // either way.
          if (inventory.ItemContainer.Value != null && inventory.ItemContainer.Value.Prefab != null)
          {
            // Takes each piece's first view transform and skips null ones. ToList builds the list
            // before the container is destroyed on the next step.
            this.StartCoroutine(
              DestroyUtilities.Destroy(inventory.ItemContainer.Value.Pieces.Select(p => p.GetComponent<ViewComponent>().Transforms[0]).Where(t => t != null).Select(t => t.gameObject).ToList()));

            Object.Destroy(inventory.ItemContainer.Value.gameObject);
          }

          // Resets the prefab and all three item collections, so the inventory starts empty.
          inventory.ItemPrefab.Value = null;
          inventory.SerializedItems.Clear();
          inventory.ItemData.Clear();
          inventory.ItemEntities.Clear();
        }
      }).AddTo(this.Disposer);
    }
  }
}
