/*
 * Holds a prefab and an observable collection of outside piece entities, which starts empty.
 */
using AlphaECS;
using UnityEngine;
using AlphaECS.Unity;
using UniRx;
public class OutsideDecorationComponent : ComponentBehaviour {
    public GameObject Prefab;
    [SerializeField]
    public ReactiveCollection<IEntity> OutsidePieces = new ReactiveCollection<IEntity>();
}
