/// <summary>
/// Carries the inventory whose last action is undone.
/// </summary>
public class UndoInventoryEvent
{
    public InventoryComponent inventoryComponent;

    public UndoInventoryEvent(InventoryComponent inventoryComponent)
    {
        this.inventoryComponent = inventoryComponent;
    }
}
