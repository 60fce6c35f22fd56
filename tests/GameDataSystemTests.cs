/*
 * Checks that GameDataSystem saves progress to PlayerPrefs, restores it in a later scene, flags a
 * changed app version and deletes the inventory folder. Each test starts the host and builds the
 * system through LoadGameData, which sets the inventory path in a private field inside the scene's
 * build step. A later session is simulated by unloading the scene, reloading PlayerPrefs and
 * loading another scene.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameDataSystemTests
{
    static GameDataSystem LoadGameData(string scenePath)
    {
        GameDataSystem gameData = null;
        GameHost.Load(scenePath, () =>
        {
            gameData = new GameObject("GameDataSystem").AddComponent<GameDataSystem>();
            // inventoryPath is set by name through GameHost.SetField, so renaming that field
            // breaks these tests. "Inventories" is the folder that
            // ResetDataDeletesTheInventoryFolder expects to disappear.
            GameHost.SetField(gameData, "inventoryPath", "Inventories");
        });
        return gameData;
    }

    [Fact]
    public void ProgressIsSavedAndReadBackByTheNextSession()
    {
        GameHost.Start();
        var gameData = LoadGameData("Assets/Scenes/Session1.unity");

        gameData.PlayerLevel.Value = 3;
        gameData.Score.Value = 120;
        gameData.HasPlayedIntroAnySession.Value = true;
        gameData.HasEnteredKitchenAnySession.Value = true;
        gameData.IsFirstMeal.Value = false;
        gameData.AwardsSeen.Add(2);
        gameData.AwardsSeen.Add(5);
        Host.Frame();

        Assert.Equal(3, PlayerPrefs.GetInt(PlayerKeys.Level));
        // The IsFirstMeal key holds 1 after the value is set to false, and 0 on a first session
        // where the value is true, so the stored key is the inverse of the property.
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerKeys.IsFirstMeal));

        SceneManager.UnloadSceneAsync("Assets/Scenes/Session1.unity");
        Host.Frame();
        // Reloading PlayerPrefs before the next scene makes the second instance read the stored
        // values rather than anything left in memory.
        PlayerPrefs.Reload();
        var next = LoadGameData("Assets/Scenes/Session2.unity");

        Assert.NotSame(gameData, next);
        Assert.Equal(3, next.PlayerLevel.Value);
        Assert.Equal(120, next.Score.Value);
        Assert.True(next.HasPlayedIntroAnySession.Value);
        Assert.True(next.HasEnteredKitchenAnySession.Value);
        Assert.False(next.IsFirstMeal.Value);
        Assert.Equal(new[] { 2, 5 }, next.AwardsSeen);
    }

    [Fact]
    public void FirstSessionStartsAtTheFirstMealWithNothingSeen()
    {
        GameHost.Start();
        var gameData = LoadGameData("Assets/Scenes/Game.unity");

        Assert.True(gameData.IsFirstMeal.Value);
        Assert.False(gameData.HasPlayedIntroAnySession.Value);
        Assert.Empty(gameData.AwardsSeen);
        Assert.Equal(0, PlayerPrefs.GetInt(PlayerKeys.IsFirstMeal));
    }

    [Fact]
    public void OnlyAChangedAppVersionCountsAsNew()
    {
        GameHost.Start();
        Application.version = "1.0";
        LoadGameData("Assets/Scenes/Install.unity");
        SceneManager.UnloadSceneAsync("Assets/Scenes/Install.unity");
        Host.Frame();

        var sameVersion = LoadGameData("Assets/Scenes/Relaunch.unity");
        // A relaunch under the same version is not new. Only when Application.version changes to
        // 1.1 does IsNewAppVersion become true, and the stored version then follows it.
        Assert.False(sameVersion.IsNewAppVersion);
        SceneManager.UnloadSceneAsync("Assets/Scenes/Relaunch.unity");
        Host.Frame();

        Application.version = "1.1";
        var updated = LoadGameData("Assets/Scenes/Update.unity");
        Assert.True(updated.IsNewAppVersion);
        Assert.Equal("1.1", PlayerPrefs.GetString(AppKeys.Version));
    }

    [Fact]
    public void ResetDataDeletesTheInventoryFolder()
    {
        var dataPath = GameHost.Start();
        var inventories = Path.Combine(dataPath, "Inventories");
        Directory.CreateDirectory(inventories);
        File.WriteAllText(Path.Combine(inventories, "7.json"), "{}");

        var gameData = LoadGameData("Assets/Scenes/Game.unity");
        // Loading the system alone is expected to delete the folder that already held 7.json. The
        // folder is then recreated so the reset event can be shown to delete it again.
        Assert.False(Directory.Exists(inventories));

        Directory.CreateDirectory(inventories);
        gameData.EventSystem.Publish(new ResetDataEvent());
        // This is checked with no frame after Publish, so the reset is expected to run during the
        // call. PlayerPrefs.json must still exist afterwards.
        Assert.False(Directory.Exists(inventories));
        Assert.True(File.Exists(Path.Combine(dataPath, "PlayerPrefs.json")));
    }
}
