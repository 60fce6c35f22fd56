using System.Collections.Generic;
using UnityEngine;
using UniRx;
using AlphaECS;
using AlphaECS.Unity;

/// <summary>
/// Data-only ECS component for a processed liquid: an absorber, reactive target and current colors,
/// renderers and a list of item colors.
/// </summary>
public class ProcessedLiquidComponent : ComponentBehaviour
{
	public AbsorberComponent Absorber;
	public ColorReactiveProperty TargetColor;
	public ColorReactiveProperty CurrentColor;
	public Renderer[] LiquidRenderers;
	/// <summary>
	/// Starts empty.
	/// </summary>
	public List<Color> ItemColors = new List<Color>();
}
