/*
 * Blender state: a reactive power level starting at zero, its power buttons, absorber, interactive
 * lid, and transforms for pieces and particles.
 */
using AlphaECS.Unity;
using UnityEngine;
using UniRx;

public class BlenderComponent : ComponentBehaviour
{
	public FloatReactiveProperty Power = new FloatReactiveProperty(0f);
	public PowerSelectorComponent[] PowerButtons;
	public AbsorberComponent Absorber;
	public InteractableComponent InteractiveLid;
	public Transform PiecesTransform;
	public Transform Particles;
}
