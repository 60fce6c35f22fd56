/*
 * Publishes an AudioEvent whenever a PlayAudioWhenDisableComponent is disabled, naming the sound
 * by joining its prefix and suffix and passing its options along unchanged.
 */
using AlphaECS;
using AlphaECS.Unity;
using DG.Tweening;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class PlayAudioWhenDisableSystem : SystemBehaviour
{
    IGroup audios;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);
        audios = CreateGroup(new HashSet<System.Type> { typeof(PlayAudioWhenDisableComponent) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        audios.OnAdd().Subscribe(entity =>
        {
            var audio = entity.GetComponent<PlayAudioWhenDisableComponent>();

            // Fires on every disable, not only the first, until either the system or the component
            // is disposed.
            audio.OnDisableAsObservable().Subscribe(_ =>
            {
                EventSystem.Publish(new AudioEvent
                {
                    EventName = audio.AudioPrefix + audio.AudioSuffix,
                    Options = audio.Options
                });
            }).AddTo(Disposer).AddTo(audio.Disposer);

        }).AddTo(Disposer);
    }
}
