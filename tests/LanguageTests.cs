/*
 * Checks that the language switch system shows labels in the device language and then follows the
 * chosen language. It also checks that the SDK language manager loads module texts one frame after
 * they are asked for and tells its listeners. LoadTexts starts the host, sets the device language
 * and, inside the scene-load callback, builds a LanguageSwitchSystem plus one label keyed "Skip".
 * The manager tests call DeviceLanguage first, because the manager caches its instance. Dispose
 * runs after every test and puts the device back to English, so no test inherits another's
 * language or cached manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRATEREX.Base.Language;
using TMPro;
using UniRx;
using UnityEngine;
using Xunit;

public class LanguageTests : IDisposable
{
    /// <summary>
    /// Both fields are assigned only inside the scene-load callback of LoadTexts, so they stay null
    /// until that callback has run.
    /// </summary>
    LanguageSwitchSystem languages;
    TextMeshProUGUI text;

    /// <summary>The device language the next session starts with (the SDK reads it once per session).</summary>
    static void DeviceLanguage(SystemLanguage language)
    {
        Application.systemLanguage = language;
        // Clears the manager's private static instance field by reflection, so the next read of
        // Instance builds a new manager that reads the device language set just above. Without
        // this, Instance would keep the language of an earlier test.
        typeof(DPBaseLanguageManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    /// <summary>
    /// xUnit creates a new instance per test and disposes it afterwards, so this reset to English
    /// runs after every test in the class.
    /// </summary>
    public void Dispose() { DeviceLanguage(SystemLanguage.English); }

    void LoadTexts(SystemLanguage device, params LanguagePreference[] packs)
    {
        GameHost.Start();
        // Only the device language is set here; unlike DeviceLanguage, the cached SDK manager is
        // not cleared.
        Application.systemLanguage = device;
        GameHost.Load("Assets/Texts.unity", () =>
        {
            languages = new GameObject("Languages").AddComponent<LanguageSwitchSystem>();
            // Each pack becomes a LanguageAsset whose text resource is loaded from "Languages/"
            // plus the pack name. Each also gets its own new font asset, so Font can tell by
            // reference which language's font the label received.
            languages.Languages = packs.Select(p => new LanguageAsset
            {
                Language = new LanguageReactiveProperty(p),
                LanguagePack = Resources.Load<TextAsset>("Languages/" + p),
                FontAsset = ScriptableObject.CreateInstance<TMP_FontAsset>()
            }).ToList();
            // The label's TextComponent holds the key "Skip", which is looked up in the current
            // pack whenever the key or the language changes.
            text = new GameObject("Label", typeof(TextComponent)).AddComponent<TextMeshProUGUI>();
            text.GetComponent<TextComponent>().StringKey = new StringReactiveProperty("Skip");
        });
    }

    /// <summary>
    /// Single throws if the language is not among the loaded packs or appears twice, so only call
    /// it for a language passed to LoadTexts.
    /// </summary>
    TMP_FontAsset Font(LanguagePreference language) { return languages.Languages.Single(l => l.Language.Value == language).FontAsset; }

    [Fact]
    public void TextsShowInTheDeviceLanguageAndFollowTheChosenOne()
    {
        // German has a matching pack (deDE) among the three, so deDE is chosen at start rather
        // than the first pack, enUS.
        LoadTexts(SystemLanguage.German, LanguagePreference.enUS, LanguagePreference.zhCN, LanguagePreference.deDE);
        Assert.Equal(LanguagePreference.deDE, languages.CurrentLanguage.Value);
        Assert.Equal("Überspringen", text.text);
        Assert.Same(Font(LanguagePreference.deDE), text.font);

        languages.CurrentLanguage.Value = LanguagePreference.zhCN;
        Assert.Equal("跳过", text.text);
        Assert.Same(Font(LanguagePreference.zhCN), text.font);

        // Changing only the key re-runs the lookup in the current language, zhCN.
        text.GetComponent<TextComponent>().StringKey.Value = "Exit";
        Assert.Equal("退出", text.text);
    }

    [Fact]
    public void OtherDeviceLanguagesShowEnglishAndMissingTextsOrPacksKeepWhatIsShown()
    {
        // French has no pack here, so the system falls back to enUS.
        LoadTexts(SystemLanguage.French, LanguagePreference.enUS, LanguagePreference.zhCN);
        Assert.Equal(LanguagePreference.enUS, languages.CurrentLanguage.Value);
        Assert.Equal("Skip", text.text);

        // A key absent from the pack leaves the label showing its previous text instead of
        // blanking it.
        text.GetComponent<TextComponent>().StringKey.Value = "Missing";
        Assert.Equal("Skip", text.text);

        text.GetComponent<TextComponent>().StringKey.Value = "Exit";
        // deDE was not loaded in this test, so choosing it changes nothing: the label keeps the
        // English text for "Exit" and the enUS font.
        languages.CurrentLanguage.Value = LanguagePreference.deDE;
        Assert.Equal("Exit", text.text);
        Assert.Same(Font(LanguagePreference.enUS), text.font);
    }

    [Fact]
    public void ModuleTextsLoadFromTheLanguageFilesOnTheNextFrame()
    {
        GameHost.Start();
        DeviceLanguage(SystemLanguage.German);
        var manager = DPBaseLanguageManager.Instance;
        var loaded = new List<string>();

        // Both requests return true for a non-English device, and both callbacks wait; until the
        // next frame the lookup still returns the key itself.
        Assert.True(manager.LoadModuleLanguage("DPCrosspromotion", () => loaded.Add("first")));
        Assert.True(manager.LoadModuleLanguage("DPCrosspromotion", () => loaded.Add("second")));
        Assert.Equal("More Games", manager.GetModuleLocalizedText("DPCrosspromotion", "More Games"));
        // One frame later both callbacks have run, in the order they were registered.
        Host.Frame();

        Assert.Equal(new[] { "first", "second" }, loaded);
        Assert.Equal("Mehr Spiele", manager.GetModuleLocalizedText("DPCrosspromotion", "More Games"));
        // An unknown key comes back unchanged, and isCustom: true returns the key untranslated
        // even though a translation exists.
        Assert.Equal("Unknown", manager.GetModuleLocalizedText("DPCrosspromotion", "Unknown"));
        Assert.Equal("More Games", manager.GetModuleLocalizedText("DPCrosspromotion", "More Games", isCustom: true));
    }

    [Fact]
    public void InEnglishModuleTextsNeedNoFiles()
    {
        GameHost.Start();
        DeviceLanguage(SystemLanguage.English);
        var loaded = false;

        // In English the call returns false and runs the callback at once, with no frame needed.
        Assert.False(DPBaseLanguageManager.Instance.LoadModuleLanguage("DPCrosspromotion", () => loaded = true));
        Assert.True(loaded);
        Assert.Equal("More Games", DPBaseLanguageManager.Instance.GetModuleLocalizedText("DPCrosspromotion", "More Games"));
    }

    [Fact]
    public void LanguageListenersWhoseObjectIsGoneAreDropped()
    {
        GameHost.Start();
        DeviceLanguage(SystemLanguage.ChineseSimplified);
        var live = new GameObject("Live").AddComponent<Listener>();
        var gone = new GameObject("Gone").AddComponent<Listener>();
        DPBaseLanguageManager.Instance.OnModuleLanguageLoaded += live.Loaded;
        DPBaseLanguageManager.Instance.OnModuleLanguageLoaded += gone.Loaded;
        // The listener's object is destroyed before the load, so its handler must not be called
        // when the module loads.
        UnityEngine.Object.DestroyImmediate(gone.gameObject);

        DPBaseLanguageManager.Instance.LoadModuleLanguage("DPCrosspromotion", null);
        Host.Frame();

        Assert.Equal(new[] { "DPCrosspromotion" }, live.Modules);
        Assert.Empty(gone.Modules);
        Assert.Equal("更多游戏", DPBaseLanguageManager.Instance.GetModuleLocalizedText("DPCrosspromotion", "More Games"));
    }

    /// <summary>
    /// Collects module names from the static handler; it is cleared at the start of the test
    /// because static state outlives each test instance.
    /// </summary>
    static List<string> staticModules = new List<string>();
    static void Static() { }
    /// <summary>
    /// Of the three overloads, only this one matches the manager's loaded event. The other two
    /// exist to give CleanAction delegates with no target object, one taking no arguments and one
    /// taking two.
    /// </summary>
    static void Static(string module) { staticModules.Add(module); }
    static void Static(string module, bool loaded) { }

    [Fact]
    public void StaticLanguageListenersAreKeptAndCalled()
    {
        GameHost.Start();
        DeviceLanguage(SystemLanguage.German);
        staticModules.Clear();
        DPBaseLanguageManager.Instance.OnModuleLanguageLoaded += Static;

        DPBaseLanguageManager.Instance.LoadModuleLanguage("DPCrosspromotion", null);
        Host.Frame();
        Assert.Equal(new[] { "DPCrosspromotion" }, staticModules);

        Action none = Static;
        Action<string, bool> two = Static;
        // CleanAction leaves both static delegates non-null, since they are bound to no object
        // that could be destroyed.
        DRATEREX.Base.DPBaseActionCleaner.CleanAction(ref none);
        DRATEREX.Base.DPBaseActionCleaner.CleanAction(ref two);
        Assert.NotNull(none);
        Assert.NotNull(two);
    }

    /// <summary>
    /// Records each module name it is told about, so a test can compare a live listener with a
    /// destroyed one.
    /// </summary>
    class Listener : MonoBehaviour
    {
        public List<string> Modules = new List<string>();
        public void Loaded(string module) { Modules.Add(module); }
    }
}
