// Stand-in for the publisher SDK's game settings module (DRATEREX.Base.GameSettings): the setting kinds it reports.
namespace DRATEREX.Base.GameSettings
{
    public enum DPGameSettingsModuleType { VeggieMode }
}
