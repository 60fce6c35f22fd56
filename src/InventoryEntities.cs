using AlphaECS;

/// <summary>
/// Every inventory in the loaded scenes: the entities holding an InventoryComponent.
/// </summary>
public class InventoryEntities : Group
{
    public InventoryEntities() : base(typeof(InventoryComponent)) { }
}
