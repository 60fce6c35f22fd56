/*
 * Keeps an observable list of edge colliders, so subscribers see items being added and removed.
 */
using AlphaECS.Unity;
using UniRx;

public class EdgeColliderGroup : ComponentBehaviour
{
    public ReactiveCollection<EdgeColliderComponent> collection = new ReactiveCollection<EdgeColliderComponent>();
}
