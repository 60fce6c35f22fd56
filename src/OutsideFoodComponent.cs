/*
 * A prefab plus an observable collection of piece entities, starting empty.
 */
using AlphaECS.Unity;
using AlphaECS;
using UnityEngine;
using UniRx;

public class OutsideFoodComponent : ComponentBehaviour
{
    public GameObject Prefab;
	public ReactiveCollection<IEntity> Pieces = new ReactiveCollection<IEntity>();
}
