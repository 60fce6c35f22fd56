using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;

/// <summary>
/// Blended pieces dropped on a slot, or left in the blender on leaving it, are kept hidden under
/// this system and listed in the slot as DragOutsideSystem takes them out again.
/// </summary>
public class AddPieceToInventorySystem : SystemBehaviour
{
    public override void OnEnable()
    {
        base.OnEnable();

        EventSystem
            .OnEvent<AddPieceToInventory>()
            .Select(x => new { x.Inventory, x.Entities, x.Piece })
            .Merge(EventSystem.OnEvent<ExitBlenderEvent>().Select(x => new { x.Inventory, x.Entities, x.Piece }))
            .Subscribe(x =>
            {
                var inventoryComponent = x.Inventory.GetComponent<InventoryComponent>();
                foreach (var piece in x.Entities)
                {
                    piece.GetComponent<ViewComponent>().Transforms[0].SetParent(transform);
                    piece.GetComponent<ViewComponent>().Transforms[0].gameObject.SetActive(false);
                }

                inventoryComponent.ItemEntities = x.Entities.ToList();
                inventoryComponent.ItemData = x.Entities.Select(e => e.Serialize()).ToList();
                inventoryComponent.SerializedItems.AddRange(inventoryComponent.ItemData);
                inventoryComponent.ItemPrefab.Value = x.Piece;
            })
            .AddTo(Disposer);
    }
}
