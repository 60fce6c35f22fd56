using System.Collections.Generic;
using System.Linq;
using AlphaECS.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

/// <summary>
/// Collects the bodies that fall into its trigger. Items are those inside the container,
/// OutsideItems those found outside it; an item leaves both when it exits or is destroyed.
/// </summary>
public class AbsorberComponent : ComponentBehaviour
{
    public TransformReactiveProperty Container = new TransformReactiveProperty();
    public TransformReactiveProperty InteractionArea = new TransformReactiveProperty();
    public ReactiveCollection<GameObject> Items = new ReactiveCollection<GameObject>();
    public List<GameObject> OutsideItems = new List<GameObject>();

    /// <summary>
    /// A copy of both lists, so they may change while it is read.
    /// </summary>
    public IEnumerable<GameObject> AllItems { get { return Items.Concat(OutsideItems).ToList(); } }

    void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody == null) return;

        var item = other.attachedRigidbody.gameObject;
        if (Items.Contains(item) || OutsideItems.Contains(item)) return;

        Items.Add(item);
        item.OnDestroyAsObservable().Subscribe(_ => Remove(item)).AddTo(Disposer);
    }

    void OnTriggerExit(Collider other)
    {
        if (other.attachedRigidbody != null) Remove(other.attachedRigidbody.gameObject);
    }

    void Remove(GameObject item)
    {
        Items.Remove(item);
        OutsideItems.Remove(item);
    }
}
