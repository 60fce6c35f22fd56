/*
 * Loads the core, intro and kitchen scenes additively from builders registered with the scene
 * manager, then drives the intro's animators, its start and skip buttons and the publisher modules
 * through simulated time. LoadIntro registers each scene's builder before loading it, records the
 * active animators and runs one frame. The tests then advance time and check animator states,
 * which scenes are unloaded, the starter offer, PlayerPrefs and the audio events posted.
 */
using System.Collections.Generic;
using System.Linq;
using DRATEREX.Base;
using Systems.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class IntroSceneTests
{
    const string Core = "Assets/Core.unity", Intro = "Assets/Intro.unity", Kitchen = "Assets/OpenKitchen.unity";

    GameDataSystem gameData;
    SceneLoadingSystem sceneLoading;
    IntroSceneSystem intro;
    Button skip;
    List<Animator> animators = new List<Animator>();

    /// <summary>
    /// The start button is the first Button found under the intro object, not the skip button,
    /// which is created on its own GameObject.
    /// </summary>
    Button Start { get { return intro.GetComponentInChildren<Button>(); } }

    /// <summary>Starts the core scene, then the intro and kitchen scenes (before anything wakes when repeat is false).</summary>
    void LoadIntro(bool repeat = false)
    {
        GameHost.Start();
        // Registers the audio event names the intro is expected to post. The first test checks the
        // order in which they are posted.
        Fabric.EventManager.Instance.EventNames.AddRange(new[] { "music/idle", "introScene/sfx", "uiClick" });
        SceneManager.RegisterScene(Core, () =>
        {
            gameData = new GameObject("GameData").AddComponent<GameDataSystem>();
            sceneLoading = new GameObject("SceneLoading").AddComponent<SceneLoadingSystem>();
            new GameObject("Systems", typeof(StreamSystem), typeof(AudioSystem), typeof(IAPSetupSystem));
        });
        SceneManager.RegisterScene(Intro, () =>
        {
            intro = new GameObject("Intro", typeof(IntroTransitionAudioSystem)).AddComponent<IntroSceneSystem>();
            skip = MakeButton(new GameObject("Skip").transform);
            var prefab = MakeAnimator(new GameObject("Prefabs").transform);
            // The prefab's parent is deactivated, so the prefab's own animator is not among the
            // active animators collected below.
            prefab.transform.parent.gameObject.SetActive(false);
            prefab.gameObject.AddComponent<Canvas>();
            MakeButton(prefab.transform);
            GameHost.SetField(intro, "IntroUIPrefabs", new List<GameObject> { prefab.gameObject });
            GameHost.SetField(intro, "IntroAnimators", new List<Animator> { MakeAnimator(null) });
            GameHost.SetField(intro, "SkipIntroButton", skip);
            intro.IntroSetup = Setup(Core, Intro, Kitchen);
            intro.OpenKitchenSetup = Setup(Core, Kitchen);
        });
        SceneManager.RegisterScene(Kitchen, () => { });
        SceneManager.LoadScene(Core, LoadSceneMode.Additive);
        // On a repeat visit, core runs one frame and the intro is then marked as played for this
        // session before the intro scene loads.
        if (repeat) { Host.Frame(); gameData.HasPlayedIntroCurrentSession = true; }
        SceneManager.LoadScene(Intro, LoadSceneMode.Additive);
        SceneManager.LoadScene(Kitchen, LoadSceneMode.Additive);
        // The list is captured after all three scenes load but before their first frame, and AllIn
        // checks only these animators.
        animators = Object.FindObjectsOfType<Animator>().Where(a => a.isActiveAndEnabled).ToList();
        Host.Frame();
    }

    static Animator MakeAnimator(Transform parent)
    {
        var controller = new RuntimeAnimatorController();
        controller.BaseLayer.AddState("Hidden");
        // Entry lasts 3 s and then moves to Idle, which carries an AnimatorStateBehaviour.
        controller.BaseLayer.AddState("Entry", 3f, "Idle");
        controller.BaseLayer.AddState("Idle").AddBehaviour<AnimatorStateBehaviour>();
        var animator = new GameObject("Animator").AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        animator.transform.SetParent(parent);
        return animator;
    }

    static Button MakeButton(Transform parent)
    {
        var button = new GameObject("Button", typeof(Image), typeof(Button)).GetComponent<Button>();
        button.targetGraphic = button.GetComponent<Image>();
        button.transform.SetParent(parent);
        return button;
    }

    static MultiSceneSetup Setup(params string[] paths)
    {
        var setup = ScriptableObject.CreateInstance<MultiSceneSetup>();
        setup.Setups = paths.Select(path => new Utilities.SceneSetup { path = path }).ToArray();
        return setup;
    }

    bool AllIn(string state)
    {
        // Only base layer 0 is checked, and the result is true for an empty list.
        return animators.All(a => a.GetCurrentAnimatorStateInfo(0).IsName(state));
    }

    [Fact]
    public void FirstVisitPlaysTheIntroOffersTheStarterKitAndStartUnloadsTheIntroOnlyScenes()
    {
        LoadIntro();
        DPBase.Instance.LaunchUtilitiesAndModules();
        Assert.Equal(2, animators.Count);
        Assert.True(AllIn("Entry"));

        Host.Seconds(6f);
        Assert.True(AllIn("Idle"));
        Assert.True(DRATEREX.IAP.IAP.IsStarterUIShown);
        Assert.True(DRATEREX.CrossPromotion.CPController.IsIn);
        // Playing the intro through to idle stores HasPlayedIntroAnySession in PlayerPrefs.
        Assert.True(PlayerPrefs.GetInt(PlayerKeys.HasPlayedIntroAnySession) != 0);

        var fades = new List<FadeState>();
        sceneLoading.FadingState.Subscribe(fades.Add);
        Assert.True(PointerInput.Click(Start));
        Host.Seconds(2f);
        // Clicking start fades out and back in, starting and ending at None. Only the intro is
        // unloaded, and core and kitchen stay loaded.
        Assert.Equal(new[] { FadeState.None, FadeState.FadingOut, FadeState.FadingIn, FadeState.None }, fades);
        Assert.False(SceneManager.GetSceneByPath(Intro).IsValid());
        Assert.True(SceneManager.GetSceneByPath(Core).isLoaded && SceneManager.GetSceneByPath(Kitchen).isLoaded);
        Assert.False(DRATEREX.CrossPromotion.CPController.IsIn);
        Assert.Equal(new[] { "introScene/sfx", "music/idle", "uiClick" }, Fabric.EventManager.Instance.Posted.Select(p => p.Key));
    }

    [Fact]
    public void StartIsNotClickableBeforeTheIntroIsIdle()
    {
        LoadIntro();
        DPBase.Instance.LaunchUtilitiesAndModules();
        Host.Seconds(3.5f);
        // At 3.5 s, and still 1 s later once Idle is reached, the click is refused. Later it is
        // accepted, but while IsOnScreen is true the intro stays loaded.
        Assert.False(PointerInput.Click(Start));

        Host.Seconds(1f);
        Assert.True(AllIn("Idle"));
        Assert.False(PointerInput.Click(Start));

        Host.Seconds(2f);
        DPBase.IsOnScreen = true;
        Assert.True(PointerInput.Click(Start));
        Host.Seconds(2f);
        Assert.True(SceneManager.GetSceneByPath(Intro).isLoaded);

        DPBase.IsOnScreen = false;
        Assert.True(PointerInput.Click(Start));
        Host.Seconds(2f);
        Assert.False(SceneManager.GetSceneByPath(Intro).IsValid());
    }

    [Fact]
    public void ModulesLaunchedOnceTheIntroIsIdleStillOfferTheCrossPromotionAndFreeStart()
    {
        LoadIntro();
        Host.Seconds(5f);
        Assert.True(AllIn("Idle"));

        DPBase.Instance.LaunchUtilitiesAndModules();
        // Modules launched after the intro is idle still bring the cross-promotion in within about
        // 2 s, and start stays clickable.
        Host.Seconds(2.1f);
        Assert.True(DRATEREX.CrossPromotion3.CP3Controller.IsIn);
        Assert.True(PointerInput.Click(Start));
        Host.Seconds(2f);
        Assert.False(SceneManager.GetSceneByPath(Intro).IsValid());
    }

    [Fact]
    public void BuyingEveryBundleButTheThemesTakesTheStarterOfferDown()
    {
        LoadIntro();
        DPBase.Instance.LaunchUtilitiesAndModules();
        Host.Seconds(4.5f);
        // Every bundle except the two theme bundles is bought, and the starter offer must stay
        // shown until the last purchase.
        var bundles = IAPListener.CompositeDataProxies.Where(dp => dp.Id != Id.themebundle_all01 && dp.Id != Id.themebundle_all02).ToList();
        try
        {
            foreach (var bundle in bundles)
            {
                Assert.True(DRATEREX.IAP.IAP.IsStarterUIShown);
                DRATEREX.IAP.IAP.Buy(IAPListener.DPIAPItemIDPrefix + bundle.Id.AsString());
                Host.Frames(2);
            }
            Assert.False(DRATEREX.IAP.IAP.IsStarterUIShown);
        }
        finally
        {
            // The unlock flags are cleared afterwards, even if an assert fails, so the purchases
            // do not carry over into other tests.
            bundles.ForEach(dp => dp.HasUnlocked.Value = false);
        }
    }

    [Fact]
    public void SkipJumpsTheAnimatorsToTheEndOnceTheIntroHasBeenSeen()
    {
        LoadIntro();
        // Skip is refused until the intro has been played in some session. Once accepted, it
        // brings every animator to Idle within three frames and then refuses further clicks.
        Assert.False(PointerInput.Click(skip));

        gameData.HasPlayedIntroAnySession.Value = true;
        Assert.True(PointerInput.Click(skip));
        Host.Frames(3);
        Assert.True(AllIn("Idle"));
        Assert.False(PointerInput.Click(skip));
    }

    [Fact]
    public void RepeatVisitSkipsTheIntroSilentlyAndLaunchesThePublisherModules()
    {
        LoadIntro(repeat: true);
        Host.Frames(3);

        Assert.True(AllIn("Idle"));
        // On a repeat visit the animators reach Idle within three frames, the modules launch with
        // exactly one remote settings update, and no audio event is posted.
        Assert.True(DPBase.Instance.Launched);
        Assert.Equal(1, DRATEREX.Interstitial.Core.DPInterstitialManager.Instance.RemoteSettingsUpdates);
        Host.Seconds(1f);
        Assert.Empty(Fabric.EventManager.Instance.Posted);
    }
}
