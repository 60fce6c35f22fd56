/*
 * Component with a reactive vertex color that starts white.
 */
using UnityEngine;
using AlphaECS.Unity;
using UniRx;

public class VertexColorComponent : ComponentBehaviour
{
	public ColorReactiveProperty color = new ColorReactiveProperty(Color.white);
}
