using System.Linq;
using AlphaECS;

/// <summary>
/// The dishes in the loaded scenes: the entities holding a DishComponent.
/// </summary>
public class DishEntities : Group
{
    public DishEntities() : base(typeof(DishComponent)) { }

    /// <summary>
    /// The latest dish, or null when there is none.
    /// </summary>
    public DishComponent GetDishAsync()
    {
        return Entities.Select(e => e.GetComponent<DishComponent>()).LastOrDefault();
    }
}
