/*
 * Loads key-to-text language packs from XML text assets, picks a starting language from the
 * device's system language, and keeps every TextComponent's TextMeshPro or TextMeshProUGUI text
 * and font in step with CurrentLanguage. Initialize must run first, because it fills languagePacks
 * and creates the text group that OnEnable subscribes to. Lookups use two lists that must agree.
 * LanguageAsset entries supply the font for each language value, while parsed Language packs are
 * matched by LanguageID against the enum name of the current value. Where several entries match,
 * Last is used, so later assets, packs and keys win.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using ModestTree;
using TMPro;

public class LanguageSwitchSystem : SystemBehaviour
{
    /// <summary>
    /// A language is displayed only when it has an entry here whose Language value matches.
    /// </summary>
    [SerializeField]
    public List<LanguageAsset> Languages = new List<LanguageAsset>();
    public LanguageReactiveProperty CurrentLanguage;
    [HideInInspector]
    public TMP_FontAsset CurrentFont;
    /// <summary>
    /// Filled in Initialize with one pack per valid XML asset, in Languages order.
    /// </summary>
    List<Language> languagePacks = new List<Language>();
    IGroup textComponents;

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        // Despite its name, this maps each LanguagePreference to the SystemLanguage it stands for,
        // and only these three system languages are recognised.
        var systemLanguageToLanguagePreference = new Dictionary<LanguagePreference, SystemLanguage>()
        {
            { LanguagePreference.enUS, SystemLanguage.English },
            { LanguagePreference.zhCN, SystemLanguage.ChineseSimplified },
            { LanguagePreference.deDE, SystemLanguage.German },
        };

        // Any other system language, such as French, falls back to enUS. With a match, Last picks
        // the final preference mapped to it.
        CurrentLanguage.Value = systemLanguageToLanguagePreference.ContainsValue(Application.systemLanguage) ?
            systemLanguageToLanguagePreference.Last(v => v.Value == Application.systemLanguage).Key :
            LanguagePreference.enUS;

        // load all language packs given
        languagePacks = new List<Language>();
        // An asset whose root is not a Language element carrying both ID and language attributes
        // is skipped silently and yields no pack.
        Languages.Select(l => l.LanguagePack).Where(languageFile => XDocument.Parse(languageFile.text).Element("Language") != null &&
            XDocument.Parse(languageFile.text).Element("Language").Attribute("ID") != null &&
            XDocument.Parse(languageFile.text).Element("Language").Attribute("language") != null)
            .ForEach(languageFile =>
            {
                var language = new Language(
                    XDocument.Parse(languageFile.text).Element("Language").Attribute("language").Value,
                    XDocument.Parse(languageFile.text).Element("Language").Attribute("ID").Value);

                // Only direct children of the root that carry a key attribute become entries, with
                // their text content as the translation. Duplicate keys are all kept, and the
                // later one is used at lookup.
                XDocument.Parse(languageFile.text).Element("Language").Elements().Where(entry => entry.Attribute("key") != null)
                .ForEach(entry =>
                {
                    language.StringKeyValueList.Add(new StringKeyValue(entry.Attribute("key").Value, entry.Value));
                });

                languagePacks.Add(language);
            });

        textComponents = CreateGroup(typeof(TextComponent));
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // This is subscribed before any text handler, so CurrentFont already holds the current
        // language's font when text components start updating. A language without a LanguageAsset
        // leaves the previous font in place.
        CurrentLanguage.DistinctUntilChanged().Where(cl => Languages.Any(la => la.Language.Value == cl)).Subscribe(
            (cl) =>
            {
                // get language asset
                CurrentFont = Languages.Last(l => l.Language.Value == cl).FontAsset;
            }).AddTo(Disposer);

        /* function we perform for every text component we spawn */
        textComponents.OnAdd().Subscribe(
            (entity) =>
            {
                var textComponent = entity.GetComponent<TextComponent>();
                // Both lookups run on the TextComponent's own GameObject. When both components
                // exist, TextMeshPro is used and the UGUI one is ignored.
                var textMesh = textComponent.GetComponent<TextMeshPro>();
                    var textMeshUGUI = textComponent.GetComponent<TextMeshProUGUI>();

                // when the reactive property CurrentLanguage gets updated, trigger and update the textmesh
                var languagePreferenceChanged = CurrentLanguage.DistinctUntilChanged().Select(_ => true);
                // Either a language change or a new StringKey re-runs the lookup, so swapping a
                // key at runtime retranslates the text.
                var textComponentKeyChanged = textComponent.StringKey.DistinctUntilChanged().Select(_ => true);

                // Text updates only when the language has an asset, a pack whose ID equals the
                // enum name (enUS needs ID "enUS") exists, and that pack contains the key.
                // Otherwise the text keeps its previous content.
                languagePreferenceChanged.Merge(textComponentKeyChanged).Where(
                    (_) => Languages.Any(languageAsset => CurrentLanguage.Value == languageAsset.Language.Value) &&
                        languagePacks.Any(language => CurrentLanguage.Value.ToString() == language.LanguageID) &&
                        languagePacks.Last(language => CurrentLanguage.Value.ToString() == language.LanguageID).StringKeyValueList.Any(stringKeyValue => stringKeyValue.Key == textComponent.StringKey.Value)).Subscribe(
                    (_) =>
                    {
                        var languageText = languagePacks.Last(l => l.LanguageID == CurrentLanguage.Value.ToString()).StringKeyValueList.Last(stringKeyValue => stringKeyValue.Key == textComponent.StringKey.Value).Value;
                        if (textMesh != null)
                        {
                            textMesh.text = languageText;
                            if (textMesh.font != CurrentFont)
                            {
                                textMesh.font = CurrentFont;
                            }
                        }
                        else if (textMeshUGUI != null)
                        {
                            textMeshUGUI.text = languageText;
                            if (textMeshUGUI.font != CurrentFont)
                            {
                                textMeshUGUI.font = CurrentFont;
                            }
                        }
                    }).AddTo(textComponent.Disposer).AddTo(Disposer);



            }).AddTo(Disposer);
    }
}

/// <summary>
/// Holds one parsed pack: the display name and ID from the root attributes, plus its key and text
/// pairs in file order.
/// </summary>
[System.Serializable]
public class Language
{
    public string LanguageName;
    public string LanguageID;
    public List<StringKeyValue> StringKeyValueList = new List<StringKeyValue>();

    public Language(string languageName, string languageID)
    {
        this.LanguageName = languageName;
        this.LanguageID = languageID;
    }
}

[System.Serializable]
public class StringKeyValue
{
    public string Key;
    public string Value;

    public StringKeyValue(string key, string value)
    {
        this.Key = key;
        this.Value = value;
    }
}
/// <summary>
/// Inspector entry that pairs a language value with its XML pack and the font used while that
/// language is current.
/// </summary>
[System.Serializable]
public class LanguageAsset
{
    public LanguageReactiveProperty Language;
    public TextAsset LanguagePack;
    public TMP_FontAsset FontAsset;
}
