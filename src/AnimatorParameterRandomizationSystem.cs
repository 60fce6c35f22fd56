/*
 * Drives randomized integer Animator parameters. Each entity that joins the Animator plus
 * ParameterRandomizer group starts a timer. The timer writes a random value to the named parameter
 * after Delay seconds and then every Interval seconds.
 */
using AlphaECS;
using AlphaECS.Unity;
using System;
using UniRx;
using UnityEngine;

public class AnimatorParameterRandomizationSystem : SystemBehaviour
{
    private IGroup ParameterRandomizers;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        ParameterRandomizers = CreateGroup(typeof(Animator), typeof(ParameterRandomizer));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // The one-frame delay lets the entity finish setting up; the component check then skips
        // entities that lost their ParameterRandomizer during that frame.
        ParameterRandomizers.OnAdd().DelayFrame(1)
            .Subscribe(entity =>
            {
                if (!entity.HasComponent<ParameterRandomizer>())
                    return;

                var animator = entity.GetComponent<Animator>();
                var parameterRandomizer = entity.GetComponent<ParameterRandomizer>();

                // Hashed once per entity so each tick avoids a string lookup.
                int paramterHash = Animator.StringToHash(parameterRandomizer.ParameterName);

                var delay = TimeSpan.FromSeconds(parameterRandomizer.Delay);
                var interval = TimeSpan.FromSeconds(parameterRandomizer.Interval);

                // Ticks are skipped while this system's own GameObject is inactive. The timer ends
                // when either Disposer or the randomizer's Disposer is disposed.
                Observable
                    .Timer(delay, interval)
                    .Where(_ => gameObject.activeSelf)
                    .Subscribe(_ =>
                    {
                        // Integer Random.Range excludes the maximum, so a range of 0 to 3 yields
                        // 0, 1 or 2.
                        var index = UnityEngine.Random.Range(parameterRandomizer.Range.MinValue, parameterRandomizer.Range.MaxValue);
                        animator.SetInteger(paramterHash, index);
                    })
                    .AddTo(Disposer)
                    .AddTo(parameterRandomizer.Disposer);
            })
            .AddTo(Disposer);
    }
}
