namespace DRATEREX.Base.Language
{
    /// <summary>
    /// The languages the SDK's modules are shown in.
    /// </summary>
    public enum DPBaseLanguage
    {
        None,
        English,
        Chinese,
        German,
    }
}
