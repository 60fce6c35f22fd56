/*
 * References one GridLayoutGroup.
 */
using AlphaECS.Unity;
using UnityEngine;

using UnityEngine.UI;

public class ScrollViewComponent : ComponentBehaviour
{
	public GridLayoutGroup GridLayoutGroup;
}
