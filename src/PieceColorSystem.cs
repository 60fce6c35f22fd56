/*
 * Collects entities that carry both a colour and a food type into a group. On enable it adds
 * nothing beyond the base behaviour.
 */
using AlphaECS;
using AlphaECS.Unity;

public class PieceColorSystem : SystemBehaviour
{
    private IGroup PieceColorEntities;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        PieceColorEntities = CreateGroup(typeof(ColorComponent), typeof(FoodTypeComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }
}
