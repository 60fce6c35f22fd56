/*
 * Pairs a DPGameSettingsModuleType value with a bool telling whether it is enabled. Both come from
 * the constructor.
 */
using UnityEngine;
using DRATEREX.Base.GameSettings;

public class SettingsDataChangedEvent
{
	public DPGameSettingsModuleType Type;
	public bool Enabled;

	public SettingsDataChangedEvent(DPGameSettingsModuleType type, bool enabled)
	{
		Type = type;
		Enabled = enabled;
	}
}
