using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using Zenject;

/// <summary>
/// Blended pieces dropped on a slot or left in the blender on leaving it, and pieces let go away
/// from a board, are kept hidden under this system and listed in front of the slot's items as
/// DragOutsideSystem takes them out again.
/// </summary>
public class AddPieceToInventorySystem : SystemBehaviour
{
    [Inject] public InventoryEntities InventoryEntities { get; set; }

    public override void OnEnable()
    {
        base.OnEnable();

        EventSystem
            .OnEvent<AddPieceToInventory>()
            .Select(x => new { x.Inventory, x.Entities, x.Piece })
            .Merge(EventSystem.OnEvent<ExitBlenderEvent>().Select(x => new { x.Inventory, x.Entities, x.Piece }))
            // Returned pieces go back to the slot they were dragged from, whose container they left in.
            .Merge(EventSystem.OnEvent<ItemReturnedToInventoryEvent>().Select(x => new { Inventory = InventoryEntities.Entities.FirstOrDefault(e => e.GetComponent<InventoryComponent>().ItemContainer.Value == x.OutsideFoodComponent), Entities = x.Pieces, Piece = x.OutsideFoodComponent.Prefab }))
            .Subscribe(x =>
            {
                var inventoryComponent = x.Inventory.GetComponent<InventoryComponent>();
                foreach (var piece in x.Entities)
                {
                    piece.GetComponent<ViewComponent>().Transforms[0].SetParent(transform);
                    piece.GetComponent<ViewComponent>().Transforms[0].gameObject.SetActive(false);
                }

                var items = x.Entities.Select(e => e.Serialize()).ToList();
                inventoryComponent.ItemEntities.AddRange(x.Entities);
                inventoryComponent.ItemData.AddRange(items);
                inventoryComponent.SerializedItems.InsertRange(0, items);
                inventoryComponent.ItemPrefab.Value = x.Piece;
            })
            .AddTo(Disposer);
    }
}
