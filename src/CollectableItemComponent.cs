/*
 * Holds a collection particle prefab, an observable collected flag and a collection delay for a
 * collectable item.
 */
using AlphaECS;
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class CollectableItemComponent : ComponentBehaviour {

	public GameObject CollectionParticlePrefab;

    public BoolReactiveProperty IsCollected;
    public float CollectionDelay;
}
