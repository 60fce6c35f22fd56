// The start: does the engine's part for the game's first scenes. It builds the intro and kitchen scenes' objects in
// code, starts them through the project installer, steps frames through the intro, presses Start and prints what the
// game did.
using System;
using System.Linq;
using System.Reflection;
using AlphaECS.Unity;
using DRATEREX.Base;
using Systems.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// These paths are the keys that RegisterScene builds scenes under, the paths that LoadScene
    /// opens and the paths that Setup writes into the multi-scene setups, so all three uses must
    /// match exactly.
    /// </summary>
    const string CoreScene = "Assets/Prototype/Scenes/Core.unity";
    const string IntroScene = "Assets/Prototype/Scenes/Intro.unity";
    const string KitchenScene = "Assets/Prototype/Scenes/OpenKitchen.unity";

    public static void Main(string[] args)
    {
        // Set before anything is installed or loaded, so every system started below sees this
        // version.
        Application.version = args.Length > 0 ? args[0] : "1.0";
        Console.WriteLine("Saved data: " + Application.persistentDataPath);
        // Registers the audio event names before any scene runs. The Posted list printed at the
        // end is read back from this same EventManager.Instance.
        Fabric.EventManager.Instance.EventNames.AddRange(new[] { "music/idle", "introScene/sfx", "uiClick", "zenleTix/Logo/crossPromoButton" });

        // Each callback builds its scene's objects in code. Main then looks those objects up by
        // type after the loads, so they must exist by the time LoadScene returns.
        SceneManager.RegisterScene(CoreScene, () =>
        {
            var gameData = new GameObject("GameDataSystem").AddComponent<GameDataSystem>();
            // The scene file sets the serialized inventory folder.
            typeof(GameDataSystem).GetField("inventoryPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gameData, "Inventories");
            new GameObject("SceneLoadingSystem").AddComponent<SceneLoadingSystem>();
            new GameObject("StreamSystem").AddComponent<StreamSystem>();
            new GameObject("AudioSystem").AddComponent<AudioSystem>();
            new GameObject("IAPSetupSystem").AddComponent<IAPSetupSystem>();
        });
        SceneManager.RegisterScene(IntroScene, BuildIntro);
        SceneManager.RegisterScene(KitchenScene, () =>
        {
            // The LockIcon child's SpriteRenderer is the only one this program builds, so it is
            // what LockIconsShown counts.
            var lockedStove = new GameObject("LockedStove", typeof(EntityBehaviour), typeof(DataProxyComponent));
            new GameObject("LockIcon", typeof(SpriteRenderer)).transform.SetParent(lockedStove.transform);
        });
        // Done before the first LoadScene, so whatever the installer provides is already in place
        // when the scenes' systems start.
        ProjectInstaller.Install();
        // Additive loading keeps all three scenes open together, with Core first. The last report
        // checks whether the intro scene has since been unloaded.
        foreach (var scene in new[] { CoreScene, IntroScene, KitchenScene })
            SceneManager.LoadScene(scene, LoadSceneMode.Additive);

        // The scene builders keep no references to what they create, so the objects are found
        // again by type. FindObjectOfType returns a single instance, so each scene must build only
        // one of each.
        var gameData = UnityEngine.Object.FindObjectOfType<GameDataSystem>();
        var intro = UnityEngine.Object.FindObjectOfType<IntroSceneSystem>();
        // First report: the values GameDataSystem holds right after the loads, before any frame
        // has run.
        Console.WriteLine("Loaded: level " + gameData.PlayerLevel.Value + ", score " + gameData.Score.Value
            + ", intro played " + gameData.HasPlayedIntroAnySession.Value + ", app version " + gameData.AppVersion.Value
            + (gameData.IsNewAppVersion ? " (new)" : ""));

        // One frame lets the systems start. The report then shows each active animator's state and
        // how many lock icons are enabled.
        Host.Frame();
        Console.WriteLine("Fading in: animators " + States() + "; lock icons shown " + LockIconsShown());
        // The publisher SDK launches its utilities and modules once it has started.
        DPBase.Instance.LaunchUtilitiesAndModules();
        Console.WriteLine("Publisher modules launched");

        // Both buttons are looked up before any time passes. Start is the first Button under the
        // intro system's own object; the StartButtons built in BuildIntro sit under Prefabs and
        // are not its children.
        var skip = GameObject.Find("SkipButton");
        var start = intro.GetComponentInChildren<Button>();
        Host.Seconds(1f);
        // The branch follows the saved intro flag. A player who has seen the intro presses Skip; a
        // first-time player presses Start during the intro, and the report also says whether a tap
        // on Skip would land.
        if (gameData.HasPlayedIntroAnySession.Value)
            Console.WriteLine("Skip pressed (intro seen before): " + PointerInput.Click(skip));
        else
            Console.WriteLine("Start pressed during the intro: " + PointerInput.Click(start) + "; skip offered: " + PointerInput.Lands(skip));
        // Three frames let the click take effect before the animator states are read.
        Host.Frames(3);
        Console.WriteLine("Intro: animators " + States());

        // Entry lasts three seconds, so six more seconds give the animators time to reach Idle.
        Host.Seconds(6f);
        // A non-zero value in PlayerPrefs means the intro-played flag has been written to storage.
        Console.WriteLine("Idle: cross promotion in " + DRATEREX.CrossPromotion.CPController.IsIn
            + ", starter offer shown " + DRATEREX.IAP.IAP.IsStarterUIShown + " (unpaid), intro played saved "
            + (PlayerPrefs.GetInt(PlayerKeys.HasPlayedIntroAnySession) != 0));

        // A second press of Start, this time once the intro has settled into Idle.
        Console.WriteLine("Start pressed: " + PointerInput.Click(start));
        Host.Seconds(2f);
        // Scenes named Untitled are left out of the list. GetSceneByPath gives an invalid Scene
        // for a path that is not loaded, so !IsValid() means the intro has been unloaded.
        Console.WriteLine("Scenes loaded: " + string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).Where(n => n != "Untitled"))
            + "; intro unloaded " + !SceneManager.GetSceneByPath(IntroScene).IsValid() + "; lock icons shown " + LockIconsShown()
            + "; cross promotion in " + DRATEREX.CrossPromotion.CPController.IsIn);
        Console.WriteLine("Audio posted: " + string.Join(", ", Fabric.EventManager.Instance.Posted.Select(p => p.Key + " " + p.Value)));
    }

    /// <summary>
    /// Stands in for the intro scene file. It sets the intro system's private fields by reflection
    /// and builds one hidden UI per language, the chef and logo animators, and the two multi-scene
    /// setups.
    /// </summary>
    static void BuildIntro()
    {
        var system = new GameObject("IntroSceneSystem").AddComponent<IntroSceneSystem>();
        new GameObject("IntroTransitionAudioSystem").AddComponent<IntroTransitionAudioSystem>();
        var camera = new GameObject("IntroCamera").AddComponent<Camera>();
        var skip = MakeButton("SkipButton", new GameObject("SkipCanvas", typeof(Canvas)).transform);
        var prefabs = new GameObject("Prefabs");
        // Prefabs is inactive, so the language UIs under it stay inactive. States() skips them
        // too, because it lists only animators that are isActiveAndEnabled.
        prefabs.SetActive(false);

        // Renaming one of these private fields makes GetField return null, and the SetValue call
        // on it then throws.
        var fields = BindingFlags.Instance | BindingFlags.NonPublic;
        typeof(IntroSceneSystem).GetField("IntroCamera", fields).SetValue(system, camera);
        typeof(IntroSceneSystem).GetField("SkipIntroButton", fields).SetValue(system, skip);
        // One intro UI a language, in the order of DPBaseLanguage from English on.
        foreach (var language in new[] { "English", "Chinese", "German" })
        {
            // Each language UI is itself an intro animator with Hidden, Entry and Idle states,
            // parented under the inactive Prefabs.
            var ui = IntroAnimator("IntroUI" + language, prefabs.transform).gameObject;
            ui.AddComponent<Canvas>();
            MakeButton("StartButton", ui.transform);
            // This adds to the system's own list, fetched through the reflection helper below.
            system.IntroUIPrefabs().Add(ui);
        }
        // A null parent keeps Chef and Logo at the scene root and active, so States() reports
        // them.
        system.IntroAnimators().Add(IntroAnimator("Chef", null));
        system.IntroAnimators().Add(IntroAnimator("Logo", null));
        system.IntroSetup = Setup(CoreScene, IntroScene, KitchenScene);
        // The kitchen setup differs from the intro one only in leaving the intro scene out.
        system.OpenKitchenSetup = Setup(CoreScene, KitchenScene);
    }

    /// <summary>
    /// Returns the system's own list object, so Add on it changes the system. The cast throws if
    /// the field holds another type.
    /// </summary>
    static System.Collections.Generic.List<GameObject> IntroUIPrefabs(this IntroSceneSystem system)
    {
        return (System.Collections.Generic.List<GameObject>)typeof(IntroSceneSystem).GetField("IntroUIPrefabs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(system);
    }

    static System.Collections.Generic.List<Animator> IntroAnimators(this IntroSceneSystem system)
    {
        return (System.Collections.Generic.List<Animator>)typeof(IntroSceneSystem).GetField("IntroAnimators", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(system);
    }

    /// <summary>An animator that waits hidden, plays a three second Entry when told and then loops Idle.</summary>
    static Animator IntroAnimator(string name, Transform parent)
    {
        var controller = new RuntimeAnimatorController(name);
        controller.BaseLayer.AddState("Hidden");
        // Entry runs for 3 seconds and then moves to Idle. Hidden, added first, has no exit of its
        // own.
        controller.BaseLayer.AddState("Entry", 3f, "Idle");
        // Only Idle carries an AnimatorStateBehaviour, so state callbacks come from Idle alone.
        controller.BaseLayer.AddState("Idle").AddBehaviour<AnimatorStateBehaviour>().name = "AnimatorStateBehaviour";
        controller.BaseLayer.FindState("Idle").loop = true;
        var animator = new GameObject(name).AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;
        animator.transform.SetParent(parent);
        return animator;
    }

    static Button MakeButton(string name, Transform parent)
    {
        var button = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        // targetGraphic makes the Image the graphic the Button tints as it changes state.
        button.targetGraphic = button.GetComponent<Image>();
        button.transform.SetParent(parent);
        return button;
    }

    static MultiSceneSetup Setup(params string[] paths)
    {
        var setup = ScriptableObject.CreateInstance<MultiSceneSetup>();
        // Each path becomes a SceneSetup marked as loaded, in the order the paths are given.
        setup.Setups = paths.Select(path => new Utilities.SceneSetup { path = path, isLoaded = true }).ToArray();
        return setup;
    }

    static string States()
    {
        // Pairs each active animator's name with the first of Hidden, Entry and Idle that its
        // layer-0 state matches, giving output such as "Chef Idle, Logo Entry". First throws if an
        // animator is in none of these three states.
        return string.Join(", ", UnityEngine.Object.FindObjectsOfType<Animator>().Where(a => a.isActiveAndEnabled)
            .Select(a => a.name + " " + new[] { "Hidden", "Entry", "Idle" }.First(s => a.GetCurrentAnimatorStateInfo(0).IsName(s))));
    }

    static int LockIconsShown()
    {
        // FindObjectsOfType skips inactive objects, and r.enabled leaves out icons that have been
        // switched off.
        return UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.enabled);
    }
}
