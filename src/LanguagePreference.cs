/// <summary>
/// The languages of the game's own texts; the names are the language packs' IDs.
/// </summary>
public enum LanguagePreference
{
    enUS,
    zhCN,
    deDE,
}
