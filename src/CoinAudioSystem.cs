/*
 * Plays the coins sound for each CoinsCollectedEvent and stops it once the event's coin tweens
 * have run their computed length.
 */
using AlphaECS.Unity;
using UniRx;
using System;

public class CoinAudioSystem : SystemBehaviour
{
    public override void OnEnable()
    {
        base.OnEnable();
        EventSystem.OnEvent<CoinsCollectedEvent>()
        .Subscribe(e => 
        {
            EventSystem.Publish(new AudioEvent
            {
                EventName = "coins",
                Options = new AudioOptions
                {
                    PlayType = PlayType.Play,
                    PlayDuringFade = true
                }
            });

            // The last coin starts (Amount - 1) intervals after the first and runs one
            // TweenDuration: 5 coins, a 0.1 s interval and a 0.5 s tween give 0.5 + 4 × 0.1 = 0.9
            // s.
            var time = e.TweenDuration + ((e.Amount - 1) * e.TweenInterval);
            Observable.Timer(TimeSpan.FromSeconds(time))
            .Subscribe(_ => 
            {
                EventSystem.Publish(new AudioEvent
                {
                    EventName = "coins",
                    Options = new AudioOptions
                    {
                        PlayType = PlayType.Stop
                    }
                });
            })
            .AddTo(Disposer);
        })
        .AddTo(Disposer);
    }
}
