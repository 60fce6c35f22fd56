// Replacement for AlphaECS's ISystem (AlphaECS): what every system exposes (SystemBehaviour implements it).
namespace AlphaECS
{
    public interface ISystem
    {
        IEventSystem EventSystem { get; }
        IPoolManager PoolManager { get; }
        GroupFactory GroupFactory { get; }
    }
}
