using UnityEngine;

namespace DRATEREX.Base.Language
{
    /// <summary>
    /// Picks the language from the device's; English for any other.
    /// </summary>
    public static class DPBaseLanguageChecker
    {
        public static DPBaseLanguage GetLanguage()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.ChineseSimplified:
                    return DPBaseLanguage.Chinese;
                case SystemLanguage.German:
                    return DPBaseLanguage.German;
                default:
                    return DPBaseLanguage.English;
            }
        }
    }
}
