/*
 * Camera target, stage toggle and an input-blocking image for the kitchen panel.
 */
using AlphaECS.Unity;
using UnityEngine;

using UnityEngine.UI;

public class OpenKitchenPanelComponent : ComponentBehaviour
{
	public CameraTarget Target;
	public StageToggle Toggle;
    public Image InputBlocker;
}
