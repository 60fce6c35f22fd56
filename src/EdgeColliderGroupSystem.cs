/*
 * Registers each edge collider component in its assigned group's collection as its entity is
 * added.
 */
using AlphaECS.Unity;
using AlphaECS;
using UniRx;
using UnityEngine;

public class EdgeColliderGroupSystem : SystemBehaviour {

	private IGroup EdgeColliderEntities;

	public Color ColliderColor = new Color(1, 1, 1, 1);

	#region SystemBehaviour

	public override void Initialize(AlphaECS.IEventSystem eventSystem, AlphaECS.IPoolManager poolManager, AlphaECS.GroupFactory groupFactory)
	{
		base.Initialize(eventSystem, poolManager, groupFactory);

		EdgeColliderEntities = CreateGroup(typeof(EdgeColliderComponent));
	}

	public override void OnEnable()
	{
		base.OnEnable();

		EdgeColliderEntities.OnAdd().Subscribe(entity =>
		{
			var edgeColliderObj = entity.GetComponent<EdgeColliderComponent>();

			// Components with no group are skipped, and the Contains check keeps a component from
			// being listed twice if its entity is added again.
			if (edgeColliderObj.Group != null && !edgeColliderObj.Group.collection.Contains(edgeColliderObj))
			{
				edgeColliderObj.Group.collection.Add(edgeColliderObj);
			}

		}).AddTo(Disposer);
	}
	#endregion
}
