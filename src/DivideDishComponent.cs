/*
 * Holds the settings for dividing a dish: a part prefab, a count, and center, container and input
 * anchor transforms. Each property reads and writes the Value of its matching public reactive
 * field, so setting it through the property notifies that field's subscribers.
 */
using AlphaECS.Unity;

using UnityEngine;
using UnityEngine.Events;
using UniRx;

public class DivideDishComponent : ComponentBehaviour {
    public GameObject DishPartPrefab;
    public Transform Center {
        get { return center.Value; }
        set { center.Value = value; }
    }
    public Transform Container {
        get { return container.Value; }
        set { container.Value = value; }
    }
    public Transform InputAnchor {
        get { return inputAnchor.Value; }
        set { inputAnchor.Value = value; }
    }
    public int Count {
        get { return count.Value; }
        set { count.Value = value; }
    }

    /// <summary>
    /// The count starts at 4, and each transform starts null.
    /// </summary>
    public IntReactiveProperty count = new IntReactiveProperty(4);
    public TransformReactiveProperty center = new TransformReactiveProperty();
    public TransformReactiveProperty container = new TransformReactiveProperty();
    public TransformReactiveProperty inputAnchor = new TransformReactiveProperty();
}
