using System.Collections.Generic;

/// <summary>
/// A stage panel picked by tag; Custom panels are picked by the operation's customName instead.
/// </summary>
public enum PanelTag
{
    Custom,
    StagePanel,
    OverviewPanel
}

public static class PanelTagUtilities
{
    static Dictionary<PanelTag, string> IDStringTable = new Dictionary<PanelTag, string>()
    {
        {PanelTag.StagePanel, "StagePanel"},
        {PanelTag.OverviewPanel, "OverviewPanel"},
    };
    public static string AsString(this PanelTag value)
    {
        return IDStringTable[value];
    }
}
