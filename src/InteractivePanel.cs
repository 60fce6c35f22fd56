/*
 * Keeps a list of interactive operations, hidden from the inspector and starting empty.
 */
using System.Collections.Generic;
using AlphaECS.Unity;
using UnityEngine;

// 交互面板
public class InteractivePanel: ComponentBehaviour
{
	[HideInInspector]
	public List<InteractiveOperation> operations = new List<InteractiveOperation>();
}
