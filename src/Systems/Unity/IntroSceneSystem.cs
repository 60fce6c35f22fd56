/*
 * Runs the intro scene. It spawns a UI prefab chosen by the current language and adds its animator
 * to the intro animators. The intro plays on the first fade-in of a session and is skipped on
 * later visits. Once utilities launch and the UI animator reaches Idle, the start button is
 * enabled and cross-promotion and starter-offer UI are shown. Lock icons on data-proxy views are
 * hidden while this system is enabled. Pressing start unloads the scenes that differ between the
 * intro and kitchen setups.
 */
namespace Systems.Unity
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using AlphaECS;
  using AlphaECS.Unity;
  using DG.Tweening;
  using DRATEREX.Base;
  using DRATEREX.Interstitial.Core;
  using SubjectNerd.Utilities;
  using UniRx;
  using UniRx.Diagnostics;
  using UniRx.Triggers;
  using UnityEngine;
  using UnityEngine.UI;
  using Zenject;

  public class IntroSceneSystem : SystemBehaviour
  {
    [Reorderable]
    [SerializeField]
    private List<Animator> IntroAnimators = new List<Animator>();

    [SerializeField]
    [Reorderable]
    private List<GameObject> IntroUIPrefabs = new List<GameObject>();

    [SerializeField]
    private Camera IntroCamera;

    [SerializeField]
    private Button SkipIntroButton;

    private Button StartButton;

    public MultiSceneSetup IntroSetup;

    public MultiSceneSetup OpenKitchenSetup;

    private IEnumerable<string> scenesToUnload;

    private Animator UIAnimator;

    private IGroup LockIcons;

    [Inject]
    private GameDataSystem GameDataSystem { get; set; }

    [Inject]
    private StreamSystem StreamSystem { get; set; }

    [Inject]
    private SceneLoadingSystem SceneLoadingSystem { get; set; }

    [Inject]
    private IAPSetupSystem IAPSetupSystem { get; set; }

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
      base.Initialize(eventSystem, poolManager, groupFactory);

      // Entities carrying both a DataProxyComponent and a ViewComponent; their sprite renderers
      // are treated as lock icons.
      this.LockIcons = this.CreateGroup(typeof (DataProxyComponent), typeof (ViewComponent));

      // Worked out once from the two scene setups and reused on every start-button press.
      this.scenesToUnload = SceneUtilities.GetScenesToUnload(this.IntroSetup, this.OpenKitchenSetup);
    }

    public override void OnEnable()
    {
      base.OnEnable();

      // The language enum value minus one indexes IntroUIPrefabs, so that list must follow the
      // enum's order starting at its value 1.
      int languageInt = (int) DRATEREX.Base.Language.DPBaseLanguageManager.Instance.Language - 1;

      GameObject newUIElement = PrefabFactory.Instantiate(this.IntroUIPrefabs[languageInt], this.transform, true);
      newUIElement.GetComponent<Canvas>().worldCamera = this.IntroCamera;

      this.UIAnimator = newUIElement.GetComponent<Animator>();

      // Adding the UI animator means it is restarted and skipped together with the other intro
      // animators.
      this.IntroAnimators.Add(this.UIAnimator);

      this.StartButton = newUIElement.GetComponentInChildren<Button>(true);
      // The start button ignores clicks until two seconds after the UI reaches Idle.
      this.StartButton.targetGraphic.raycastTarget = false;

      this.GameDataSystem.HasPlayedIntroAnySession
        .DistinctUntilChanged()
        .Subscribe((value) =>
          {
            // Skipping is only possible once the intro has been played in some session.
            this.SkipIntroButton.targetGraphic.raycastTarget = value;
          })
        .AddTo(this.Disposer);

      this.LockIcons.OnAdd().Subscribe(entity =>
        {
          var view = entity.GetComponent<ViewComponent>();
          var lockIconSpriteRenderers = view.Transforms[0].GetComponentsInChildren<SpriteRenderer>();

          foreach (SpriteRenderer lockIconSpriteRenderer in lockIconSpriteRenderers)
          {
            lockIconSpriteRenderer.enabled = false;
          }
        }).AddTo(this.Disposer);

      this.SkipIntroButton.OnPointerClickAsObservable()
        .Subscribe((x) =>
          {
            this.SkipIntro();
          }).AddTo(this.Disposer)
        .AddTo(this.SkipIntroButton);

      this.SceneLoadingSystem.FadingState
        .Where(state => state == FadeState.FadingIn)
        .FirstOrDefault()
        .Subscribe((__) =>
          {
            if (!this.GameDataSystem.HasPlayedIntroCurrentSession)
            {
              foreach (Animator animator in this.IntroAnimators)
              {
                animator.Play(IntroStates.Entry, IntroLayerInts.BaseLayer, 0f);
              }

              // The event is published before the flag is set, so on a first play it carries
              // false. The audio system uses that value to start the intro music.
              this.EventSystem.Publish(new IntroAudioEvent(this.GameDataSystem.HasPlayedIntroCurrentSession));
              this.GameDataSystem.HasPlayedIntroCurrentSession = true;
            }
            else
            {
              this.SkipIntro();
              this.EventSystem.Publish(new IntroAudioEvent(this.GameDataSystem.HasPlayedIntroCurrentSession));
              DPBase.Instance.LaunchUtilitiesAndModules();
              DPInterstitialManager.Instance.UpadateRemoteSettingsInterstitialData();
            }
          })
        .AddTo(this.Disposer);
        
      // Clicks are ignored while IsOnScreen is true.
      this.StartButton.OnPointerClickAsObservable().Where(_ => DPBase.IsOnScreen == false).Subscribe(_ =>
      {
        DRATEREX.CrossPromotion3.CP3Controller.AnimateOut();

        this.EventSystem.Publish(
          new AudioEvent
          {
            EventName = "uiClick",
            Options = new AudioOptions { PlayType = PlayType.Play, PlayDuringFade = true }
          });

        foreach (string sceneName in this.scenesToUnload)
        {
          // Each scene from the precomputed list is unloaded with the flag set to true.
          this.EventSystem.Publish(new UnloadSceneEvent(sceneName, true));
        }
      })
      .AddTo(this.Disposer)
      .AddTo(this.StartButton);


      this.StreamSystem.UtilitiesAndModulesStream
        .Where((evt) => evt.Launched)
        .Subscribe((_) =>
        {
          // If the UI is already idle, its end state is applied at once. Otherwise the same steps
          // wait for the first animator event reporting the Idle state hash.
          if (this.UIAnimator.State(IntroLayerInts.BaseLayer) == IntroStates.Idle)
          {
            this.AnimateDPIn();
            this.GameDataSystem.HasPlayedIntroAnySession.Value = true;

            Observable
              .Timer(System.TimeSpan.FromSeconds(2.0f))
              .Subscribe(___ =>
              {
                this.StartButton.targetGraphic.raycastTarget = true;
              }).AddTo(this.Disposer)
              .AddTo(this.UIAnimator)
              .AddTo(this.SkipIntroButton);

            DRATEREX.CrossPromotion3.CP3Controller.AnimateIn();
          }
          else
          {
            this.EventSystem.OnEvent<AnimatorStateEvent>()
              .Where(evt => evt.Animator == this.UIAnimator
                && evt.State == AnimatorState.NormalizedTime
                && evt.PathHash == IntroStates.Idle)
              .FirstOrDefault()
              .ObserveOnMainThread()
              .Subscribe((__) =>
                {
                  this.AnimateDPIn();
                  this.EventSystem.Publish(new AudioEvent
                  {
                    EventName = "zenleTix/Logo/crossPromoButton",
                    Options = new AudioOptions {PlayType = PlayType.Play}
                  });

                  this.GameDataSystem.HasPlayedIntroAnySession.Value = true;

                  Observable
                    .Timer(System.TimeSpan.FromSeconds(2.0f))
                    .Subscribe(___ =>
                    {
                      this.StartButton.targetGraphic.raycastTarget = true;
                    }).AddTo(this.Disposer)
                    .AddTo(this.UIAnimator)
                    .AddTo(this.SkipIntroButton);

                  DRATEREX.CrossPromotion3.CP3Controller.AnimateIn();
                })
              .AddTo(this.Disposer)
              .AddTo(this.UIAnimator);
          }
        }).AddTo(this.Disposer);
    }

    public override void OnDisable()
    {
      base.OnDisable();

      DRATEREX.CrossPromotion.CPController.AnimateCrossPromotionOut();

      foreach(IEntity entity in this.LockIcons.Entities)
      {
        var view = entity.GetComponent<ViewComponent>();
        var lockIconSpriteRenderers = view.Transforms[0].GetComponentsInChildren<SpriteRenderer>(true);

        foreach (SpriteRenderer lockIconSpriteRenderer in lockIconSpriteRenderers)
        {
          lockIconSpriteRenderer.enabled = true;
        }
      }
    }

    private void SkipIntro()
    {
      // Skipping is single-use. The button stops taking clicks even when the intro is already
      // idle.
      this.SkipIntroButton.targetGraphic.raycastTarget = false;

      if (this.UIAnimator.State(IntroLayerInts.BaseLayer) == IntroStates.Idle)
      {
        return;
      }

      foreach (Animator animator in this.IntroAnimators)
      {
        // Restarting Entry at normalized time 0.99 jumps each animator almost to the end of that
        // state.
        animator.Play(IntroStates.Entry, IntroLayerInts.BaseLayer, 0.99f);
      }
    }

    private void AnimateDPIn()
    {
      DRATEREX.CrossPromotion.CPController.AnimateCrossPromotionIn();

      //Let's listen to the stream of data proxy changes to update the starter kit if need be.
      this.StreamSystem.DataProxyStream
      .StartWith(IAPListener.DataProxies)
      .ThrottleFrame(1)
      .Subscribe(dataProxy =>
      {
        // The starter UI stays visible until every item is unlocked.
        if (!IAPListener.AllUnlocked)
        {
          DRATEREX.IAP.IAP.ShowStarterUI();
        }
        else
        {
          DRATEREX.IAP.IAP.HideStarterUI();
        }
      })
      .AddTo(this.Disposer);
    }
  }

  public static class IntroLayerInts
  {
    /// <summary>
    /// Layer index 0, the Animator's base layer.
    /// </summary>
    public static int BaseLayer;

    static IntroLayerInts()
    {
      BaseLayer = 0;
    }
  }

  public static class IntroStates
  {
    /// <summary>
    /// Hashes of full state paths, comparable with the state hashes reported by the animator.
    /// </summary>
    public static int Entry = Animator.StringToHash("Base Layer.Entry");

    public static int Idle = Animator.StringToHash("Base Layer.Idle");
  }
}
