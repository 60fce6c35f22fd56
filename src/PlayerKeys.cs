using UnityEngine;

/// <summary>
/// PlayerPrefs keys of the player's progress, read and written by GameDataSystem and ScoringSystem.
/// </summary>
public static class PlayerKeys
{
	public static string Level = "Level";
	public static string Score = "Score";
	public static string Awards = "Awards";
	public static string HasPlayedIntroAnySession = "HasPlayedIntroAnySession";
	public static string HasEnteredKitchenAnySession = "HasEnteredKitchenAnySession";
	public static string IsFirstMeal = "IsFirstMeal";
}
