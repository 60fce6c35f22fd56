/*
 * Component holding Next and Serving stage toggles plus an Image reference.
 */
using AlphaECS.Unity;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StagePanelComponent : ComponentBehaviour
{
	public StageToggle Next;
	public StageToggle Serving;
	
	public Image InputBlocker;
}
