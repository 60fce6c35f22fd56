using UnityEngine;
using UniRx;
using AlphaECS.Unity;

/// <summary>
/// Collects the objects dropped into a container.
/// </summary>
public class AbsorberComponent : ComponentBehaviour
{
	public ReactiveCollection<GameObject> Items = new ReactiveCollection<GameObject>();
}
