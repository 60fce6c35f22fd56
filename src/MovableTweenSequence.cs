/*
 * A sequence asset that tweens the target entity's MovableComponent transform to the position of
 * the data entity's TargetTransform, starting after options.Delay.
 */
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(menuName = "Movable Sequence/Movable Tween Sequence")]
public class MovableTweenSequence : SequenceDelegate
{
	/// <summary>
	/// Moves the movable to its MovableTargetComponent's TargetTransform position over options.Duration.
	/// </summary>
	public override Sequence GetSequence(AlphaECS.ISystem system, Sequence sequencer, AlphaECS.IEntity sequenceTarget, AlphaECS.IEntity sequenceData, SequenceOptions options)
	{
		var movable = sequenceTarget.GetComponent<MovableComponent>();
		var movableTarget = sequenceData.GetComponent<MovableTargetComponent>();

		// DOMove reads the destination once, here, so it does not follow a target that moves after
		// the tween starts.
		var tween = movable.transform.DOMove(movableTarget.TargetTransform.position, options.Duration);

		var sequence = DOTween.Sequence();
		sequence.Append(tween);
		sequence.SetDelay(options.Delay);

		return sequence;
	}
}
