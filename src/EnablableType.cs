/// <summary>
/// Enablable kinds; DefaultShop is zero, so an unset field names it.
/// </summary>
public enum EnablableType
{
    DefaultShop,
    TableViewShop,
    FoodMenuShop,
    FridgeShop,
    ToolShop,
    CuttingBoardShop,
    StoveShop,
    OvenShop,
    BBQShop,
    BlenderShop,
    FoodMenu
}
