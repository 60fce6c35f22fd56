/*
 * Persists player progress. Initialize reads level, score, seen awards, app version and first-run
 * flags from PlayerPrefs. OnEnable subscribes to each reactive field so that later changes are
 * written back. It also detects a changed app version and publishes its own ResetDataEvent, which
 * clears the inventory folder under persistentDataPath. Helper methods save or load entities as
 * one JSON file per entity id.
 */
using System;
using System.IO;
using AlphaECS;
using AlphaECS.Unity;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class GameDataSystem : SystemBehaviour
{
    [Inject]
    InventoryEntities InventoryEntities { get; set; }

    [SerializeField]
    private string inventoryPath = string.Empty;

    /// <summary>
    /// Reactive fields are written to PlayerPrefs by the OnEnable subscriptions; plain bools such
    /// as HasPlayedIntroCurrentSession and IsNewAppVersion are not persisted.
    /// </summary>
    public BoolReactiveProperty HasPlayedIntroAnySession = new BoolReactiveProperty();
    public bool HasPlayedIntroCurrentSession;
    public BoolReactiveProperty HasEnteredKitchenAnySession = new BoolReactiveProperty();
    public BoolReactiveProperty IsFirstMeal = new BoolReactiveProperty(true);
    public StringReactiveProperty AppVersion;
    public bool IsNewAppVersion;

    public bool HasRemappedScores;

    public ReactiveCollection<int> AwardsSeen = new ReactiveCollection<int>();

    public IntReactiveProperty Score = new IntReactiveProperty();
    public IntReactiveProperty PlayerLevel;

    /// <summary>
    /// Component types left out when WriteData serializes an entity.
    /// </summary>
    Type[] IgnoredTypes = new[]
    {
        typeof(AnimationEvents),
        typeof(InteractableComponent),
        typeof(UnityEngine.UI.Image),
        typeof(UnityEngine.UI.Button),
        typeof(ViewComponent),
        typeof(UniRx.Triggers.ObservableTriggerBase),
        typeof(BoxCollider),
        typeof(ShapeComponent)
    };

    public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
    {
        base.Initialize(eventSystem, poolManager, groupFactory);

        // The stored version becomes the baseline that OnEnable compares Application.version
        // against.
        AppVersion.Value = PlayerPrefs.GetString(AppKeys.Version);

        PlayerLevel.Value = PlayerPrefs.GetInt(PlayerKeys.Level);
        Score.Value = PlayerPrefs.GetInt(PlayerKeys.Score);

        string awardsData = PlayerPrefs.GetString(PlayerKeys.Awards);
        if (!string.IsNullOrEmpty(awardsData))
        {
            int[] loadedAwards = JsonHelper.FromJson<int>(awardsData);
            // Replacing the collection must happen before OnEnable, because the add and remove
            // subscriptions attach to whichever collection AwardsSeen holds then. A null or empty
            // result keeps the existing collection.
            if(loadedAwards != null && loadedAwards.Length > 0)
                AwardsSeen = loadedAwards.ToReactiveCollection();
        }

        HasPlayedIntroAnySession.Value = PlayerPrefs.GetInt(PlayerKeys.HasPlayedIntroAnySession) != 0;
        HasEnteredKitchenAnySession.Value = PlayerPrefs.GetInt(PlayerKeys.HasEnteredKitchenAnySession) != 0;
        // IsFirstMeal is stored inverted. A missing key reads 0, so a fresh install starts with
        // IsFirstMeal true, and the subscription below writes 1 once it turns false.
        IsFirstMeal.Value = PlayerPrefs.GetInt(PlayerKeys.IsFirstMeal) == 0;
    }
        
    public override void OnEnable()
    {
        base.OnEnable();

        // Skip(1) drops the value emitted on subscription, so only the assignment below can fire.
        // With a stored "1.0" and Application.version "1.1", IsNewAppVersion becomes true and
        // "1.1" is stored; an unchanged version is suppressed by DistinctUntilChanged.
        AppVersion
            .DistinctUntilChanged()
            .Skip(1)
            .Subscribe(version =>
            {
                //we have a new version number
                IsNewAppVersion = true;
                PlayerPrefs.SetString(AppKeys.Version, version);
            })
            .AddTo(Disposer);

        AppVersion.Value = Application.version;

        HasPlayedIntroAnySession
            .DistinctUntilChanged()
            .Subscribe(value => PlayerPrefs.SetInt(PlayerKeys.HasPlayedIntroAnySession, (value) ? 1 : 0))
            .AddTo(Disposer);

        HasEnteredKitchenAnySession
            .DistinctUntilChanged()
            .Subscribe(value => PlayerPrefs.SetInt(PlayerKeys.HasEnteredKitchenAnySession, (value) ? 1 : 0))
            .AddTo(Disposer);

        IsFirstMeal
            .DistinctUntilChanged()
            .Subscribe(value => PlayerPrefs.SetInt(PlayerKeys.IsFirstMeal, (value) ? 0 : 1))
            .AddTo(Disposer);

        // StartWith writes the loaded value back as soon as the subscription starts, before any
        // later change.
        PlayerLevel
            .DistinctUntilChanged()
            .StartWith(PlayerLevel.Value)
            .Subscribe(value =>
            {
                PlayerPrefs.SetInt(PlayerKeys.Level, value);
            })
            .AddTo(Disposer);

        Score
            .DistinctUntilChanged()
            .StartWith(Score.Value)
            .Subscribe(value =>
            {
                PlayerPrefs.SetInt(PlayerKeys.Score, value);
            })
            .AddTo(Disposer);

        // Any add or remove rewrites the whole award list as a JSON int array.
        AwardsSeen.ObserveAdd().Select(_ => true)
            .Merge(AwardsSeen.ObserveRemove().Select(_ => true))
            .Subscribe(value =>
            {
                PlayerPrefs.SetString(PlayerKeys.Awards, JsonHelper.ToJson(AwardsSeen.ToArray()));
            })
            .AddTo(Disposer);

        // Deletes the inventory folder and its files. The event is published at the end of this
        // same method, so this runs on every enable.
        EventSystem.OnEvent<ResetDataEvent>()
            .Subscribe(e =>
            {
                if(Directory.Exists(Application.persistentDataPath + "/" + this.inventoryPath))
                    Directory.Delete(Application.persistentDataPath + "/" + this.inventoryPath, true);
            })
            .AddTo(Disposer);

        EventSystem.Publish(new ResetDataEvent());
    }

    /// <summary>
    /// Reads the entity's state from subPath/id.json. When no file exists, it creates the folder
    /// and writes the entity's current state as the initial file.
    /// </summary>
    void LoadData(string subPath, IEntity entity)
    {
        string path = Application.persistentDataPath + "/" + subPath + "/";
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
        
        string fileName = path + entity.Id + ".json";

        FileInfo fileInfo = new FileInfo(fileName);
        
        if (!File.Exists(fileName))
        {            
            WriteData(fileInfo, entity);
        }
        else
        {
            var file = fileInfo.OpenText();
            string dataAsJson = file.ReadToEnd();

            entity.Deserialize(dataAsJson);
        }
    }

    /// <summary>
    /// Every existing file is deleted first, so entities no longer in InventoryEntities leave no
    /// stale file; then one file is written per remaining entity.
    /// </summary>
    void SaveInventories()
    {
        string path = Application.persistentDataPath + "/" + inventoryPath + "/";

        // Delete Inventories
        if (Directory.Exists(path))
        {
            foreach (var file in Directory.GetFiles(path))
            {
                FileInfo fileInfo = new FileInfo(file);

                fileInfo.Delete();
            }
        }

        // Save Inventories
        for (int i = 0; i < InventoryEntities.Entities.Count; i++)
        {
            var entity = InventoryEntities.Entities[i] as Entity;

            string fileName = path + entity.Id + ".json";

            FileInfo fileInfo = new FileInfo(fileName);

            WriteData(fileInfo, entity);
        }
    }

    void WriteData(FileInfo fileInfo, IEntity entity)
    {
        StreamWriter writer = fileInfo.CreateText();

        // Serializes without the IgnoredTypes components and writes the text as a single line
        // before closing the writer.
        string data = entity.Serialize(null, IgnoredTypes);
        writer.WriteLine(data);
        writer.Flush();
        writer.Close();
        writer.Dispose();
    }
}
