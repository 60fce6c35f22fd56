using System;

/// <summary>
/// One InteractivePanel rule: at this camera target in this camera state, the panel is set on or off.
/// </summary>
[Serializable]
public class InteractiveOperation
{
	public CameraTargetTag Name;
	public CameraState state;
	public bool isOn;
}
