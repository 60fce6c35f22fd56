using System;
using System.Linq;
using AlphaECS;
using AlphaECS.Unity;
using DRATEREX.Base;
using UniRx;

/// <summary>
/// The game's shared streams. Minimal for now: only the streams the intro reads.
/// </summary>
public class StreamSystem : SystemBehaviour
{
    /// <summary>
    /// DPBase now and each time it launches its utilities and modules.
    /// </summary>
    public IObservable<DPBase> UtilitiesAndModulesStream { get; private set; }
    /// <summary>
    /// A data proxy each time its HasUnlocked changes.
    /// </summary>
    public IObservable<DataProxy> DataProxyStream { get; private set; }
    public IObservable<IntroAudioEvent> IntroAudioStream { get; private set; }
    public IObservable<LoadSceneEvent> LoadSceneStream { get; private set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        UtilitiesAndModulesStream = Observable.FromEvent(h => DPBase.Instance.UtilitiesAndModulesLaunched += h, h => DPBase.Instance.UtilitiesAndModulesLaunched -= h)
            .Select(_ => DPBase.Instance)
            .StartWith(() => DPBase.Instance);
        DataProxyStream = IAPListener.DataProxies.Concat(IAPListener.CompositeDataProxies)
            .Select(dataProxy => dataProxy.HasUnlocked.Skip(1).Select(_ => dataProxy))
            .Merge();
        IntroAudioStream = EventSystem.OnEvent<IntroAudioEvent>();
        LoadSceneStream = EventSystem.OnEvent<LoadSceneEvent>();
    }
}
