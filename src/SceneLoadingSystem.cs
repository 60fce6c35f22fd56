using System;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads and unloads scenes additively on LoadSceneEvent and UnloadSceneEvent. With a fade the
/// screen fades out first and in after; the game starts with a fade in.
/// </summary>
public class SceneLoadingSystem : SystemBehaviour
{
    public float FadeDuration = 0.5f;

    public ReactiveProperty<FadeState> FadingState = new ReactiveProperty<FadeState>();

    public override void OnEnable()
    {
        base.OnEnable();

        EventSystem.OnEvent<LoadSceneEvent>().Subscribe(evt =>
        {
            // A scene that is already loaded is not loaded again.
            Fade(evt.ShouldFade, () => SceneManager.GetSceneByPath(evt.SceneName).isLoaded ? null : SceneManager.LoadSceneAsync(evt.SceneName, LoadSceneMode.Additive));
        }).AddTo(Disposer);

        EventSystem.OnEvent<UnloadSceneEvent>().Subscribe(evt =>
        {
            Fade(evt.ShouldFade, () => SceneManager.UnloadSceneAsync(evt.SceneName));
        }).AddTo(Disposer);
    }

    void Start()
    {
        FadeIn();
    }

    void Fade(bool shouldFade, Func<AsyncOperation> operation)
    {
        if (!shouldFade)
        {
            operation();
            return;
        }

        FadingState.Value = FadeState.FadingOut;
        EventSystem.Publish(new CameraVFXEvent { VFX = CameraVFX.FadeIn });
        Observable.Timer(TimeSpan.FromSeconds(FadeDuration)).Subscribe(_ =>
        {
            var loading = operation();
            if (loading == null)
            {
                FadeIn();
                return;
            }
            loading.completed += __ => FadeIn();
        }).AddTo(Disposer);
    }

    void FadeIn()
    {
        FadingState.Value = FadeState.FadingIn;
        EventSystem.Publish(new CameraVFXEvent { VFX = CameraVFX.FadeOut });
        Observable.Timer(TimeSpan.FromSeconds(FadeDuration)).Subscribe(_ => FadingState.Value = FadeState.None).AddTo(Disposer);
    }
}
