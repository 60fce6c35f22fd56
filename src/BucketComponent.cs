/*
 * Bucket state: an observable collection of dishware transforms, origin and active anchors, its
 * sponge, an input anchor, a reactive active flag and plate containers.
 */
using AlphaECS.Unity;
using UnityEngine;
using UniRx;

public class BucketComponent : ComponentBehaviour
{
    public ReactiveCollection<Transform> Dishware = new ReactiveCollection<Transform>();
    public MovableTargetComponent OriginAnchor;
    public MovableTargetComponent ActiveAnchor;
	public SpongeComponent Sponge;
	public Transform InputAnchor;
    public BoolReactiveProperty IsActive;
    public Transform[] PlateContainers;
}
