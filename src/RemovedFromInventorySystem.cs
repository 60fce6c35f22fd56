/*
 * Hides and empties an inventory's item container when one of its pieces is used up. Add-to-dish,
 * blender-speed-above-zero, pizza-in-the-oven and trash-can events each carry an ingredient
 * collection. Each collection is checked against the first view transform of every piece in every
 * inventory that holds a container.
 */
using System.Collections.Generic;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

public class RemovedFromInventorySystem : SystemBehaviour
{
    private IGroup InventoryEntities;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        InventoryEntities = CreateGroup(new HashSet<System.Type> { typeof(InventoryComponent) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

         EventSystem
            .OnEvent<AddToDishEvent>()
            .Select(x => x.Ingredients)
            .Merge(EventSystem.OnEvent<BlenderSpeedChangedAboveZeroEvent>().Select(x => x.Ingredients))
            .Merge(EventSystem.OnEvent<PizzaInTheOven>().Select(x => x.Ingredients))
            .Merge(EventSystem.OnEvent<ItemAddedToTrashCan>().Select(x => x.Ingredients))
            .Subscribe(ingredients =>
            {
                // The component list is built fresh for each event from the group's current
                // entities.
                var inventoryComponents = this.InventoryEntities.Entities.Select(y => y.GetComponent<InventoryComponent>()).ToList();

                foreach (var inventoryComponent in inventoryComponents)
                {
                    if (inventoryComponent.ItemContainer.Value == null)
                    {
                        continue;
                    }

                    // Pieces that are null or whose first view transform is null are skipped. The
                    // first match hides the container, clears the reference and stops scanning
                    // that inventory, so one event clears at most one container per inventory.
                    foreach (var piece in inventoryComponent.ItemContainer.Value.Pieces)
                    {
                        if (piece == null)
                        {
                            continue;
                        }

                        var pieceTransform = piece.GetComponent<ViewComponent>().Transforms[0];
                        if (pieceTransform == null)
                        {
                            continue;
                        }

                        if (ingredients.Contains(pieceTransform))
                        {
                            if (inventoryComponent.ItemContainer.Value != null)
                            {
                                inventoryComponent.ItemContainer.Value.gameObject.SetActive(false);
                                inventoryComponent.ItemContainer.Value = null;
                            }
                            break;
                        }
                    }
                }
            })
            .AddTo(Disposer);
    }
}
