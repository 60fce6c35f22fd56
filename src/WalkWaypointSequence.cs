using AlphaECS;
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(menuName = "Waypoint Sequence/Walk Waypoint Sequence")]
public class WalkWaypointSequence : WaypointSequence
{
	/// <summary>
	/// Walks the walker in a straight line to the waypoint at its MovementSpeed.
	/// </summary>
	public override Sequence GetSequence(ISystem system, IEntity walkerEntity, WaypointComponent target)
	{
		var walker = walkerEntity.GetComponent<WalkerComponent>();
		var distance = Vector3.Distance(walker.transform.position, target.transform.position);

		var sequence = DOTween.Sequence();
		sequence.Append(walker.transform.DOMove(target.transform.position, distance / walker.MovementSpeed).SetEase(Ease.Linear));

		return sequence;
	}
}
