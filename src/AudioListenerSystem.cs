/*
 * Keeps each audio listener entity's first view transform at the main camera's position and
 * rotation every frame. Initialize builds a camera group filtered by the MainCamera tag, checked
 * once per entity, and a listener group. OnEnable stores the matching camera and starts a
 * per-frame copy for each listener. That copy stops when the listener's view or the system is
 * disposed.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using AlphaECS;
using AlphaECS.Unity;

public class AudioListenerSystem : SystemBehaviour
{
    Group Cameras;
    Group AudioListeners;

    Camera MainCamera;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        // The tag is read once when the property is made, so retagging a camera later does not
        // change membership.
        System.Func<IEntity, ReactiveProperty<bool>> isMainCamera = (entity) => { var prop = new ReactiveProperty<bool>(); prop.Value = (entity.GetComponent<Camera>().tag == "MainCamera"); return prop; };
        Cameras = CreateGroup(new Type[] { typeof(Camera) }, isMainCamera);
        AudioListeners = GroupFactory.Create(new Type[] { typeof(AudioListener), typeof(ViewComponent) });
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // If several tagged cameras join, the last one added is used.
        Cameras.OnAdd().Subscribe((entity) => { MainCamera = entity.GetComponent<Camera>(); }).AddTo(Disposer);

        AudioListeners.OnAdd().Subscribe((entity) =>
        {
            var listener = entity.GetComponent<AudioListener>();
            var view = entity.GetComponent<ViewComponent>();

            Observable.EveryUpdate()
                .Subscribe((_) =>
                {
                    // Failed to retrieve the main camera;
                    if (MainCamera == null)
                        return;

                    // Requires the view to hold at least one transform.
                    view.Transforms[0].position = MainCamera.transform.position;
                    view.Transforms[0].rotation = MainCamera.transform.rotation;
                })
                .AddTo(Disposer)
                .AddTo(view.Disposer);

        }).AddTo(Disposer);
    }

    public override void Dispose()
    {
        base.Dispose();

        Cameras.Dispose();
        AudioListeners.Dispose();
    }
}
