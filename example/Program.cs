// The start: does the engine's part for the game's first scene. It builds the scene's objects in code,
// starts them through the project installer, steps frames and prints what the game loaded and saved.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const string GameScene = "Assets/Scenes/Game.unity";

    public static void Main(string[] args)
    {
        Application.version = args.Length > 0 ? args[0] : "1.0";
        Console.WriteLine("Saved data: " + Application.persistentDataPath);

        SceneManager.RegisterScene(GameScene, () =>
        {
            var gameData = new GameObject("GameDataSystem").AddComponent<GameDataSystem>();
            // The scene file sets the serialized inventory folder.
            typeof(GameDataSystem).GetField("inventoryPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gameData, "Inventories");
        });
        ProjectInstaller.Install();
        SceneManager.LoadScene(GameScene);
        Host.Frames(3);

        var gameData = UnityEngine.Object.FindObjectOfType<GameDataSystem>();
        Console.WriteLine("Loaded: level " + gameData.PlayerLevel.Value + ", score " + gameData.Score.Value
            + ", intro played " + gameData.HasPlayedIntroAnySession.Value + ", kitchen entered " + gameData.HasEnteredKitchenAnySession.Value
            + ", first meal " + gameData.IsFirstMeal.Value + ", awards seen " + gameData.AwardsSeen.Count
            + ", app version " + gameData.AppVersion.Value + (gameData.IsNewAppVersion ? " (new)" : ""));

        gameData.PlayerLevel.Value++;
        gameData.Score.Value += 100;
        gameData.HasPlayedIntroAnySession.Value = true;
        gameData.AwardsSeen.Add(gameData.AwardsSeen.Count + 1);
        Host.Frames(3);

        Console.WriteLine("Saved: level " + PlayerPrefs.GetInt(PlayerKeys.Level) + ", score " + PlayerPrefs.GetInt(PlayerKeys.Score)
            + ", intro played " + (PlayerPrefs.GetInt(PlayerKeys.HasPlayedIntroAnySession) != 0)
            + ", awards " + PlayerPrefs.GetString(PlayerKeys.Awards) + ", version " + PlayerPrefs.GetString(AppKeys.Version));
    }
}
