using AlphaECS;
using AlphaECS.Unity;
using DRATEREX.IAP;

/// <summary>
/// Registers the game's IAPListener with the in-app purchases.
/// </summary>
public class IAPSetupSystem : SystemBehaviour
{
    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        IAP.Init(new IAPListener());
    }
}
