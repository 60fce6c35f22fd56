/*
 * Plays the trash can drop sound by publishing an AudioEvent for each ItemAddedToTrashCan event.
 */
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

public class TrashCanAudioSystem : SystemBehaviour {
    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory) {
        base.Initialize(eventSystem, poolManager, groupFactory);
    }

    public override void OnEnable() {
        base.OnEnable();

        // The subscription is added to Disposer. Each event publishes "trashcan/drop" with only
        // PlayType set to Play.
        EventSystem.OnEvent<ItemAddedToTrashCan>()
            .Subscribe(_ => {
                EventSystem.Publish(new AudioEvent {
                    EventName = "trashcan/drop",
                    Options = new AudioOptions {
                        PlayType = PlayType.Play,
                    },
                });
            })
            .AddTo(Disposer);
    }

    public override void OnDisable() {
        base.OnDisable();
    }
}
