/*
 * Builds a DOTween sequence that moves and rotates a light to a LightTarget's transform over
 * options.Duration. Both tweens are joined, so they run together after options.Delay. If the
 * target has no Light or the data has no LightTarget, it logs a warning and returns null.
 */
using DG.Tweening;
using UnityEngine;

[CreateAssetMenu(menuName = "Light Sequence/Light Tween Sequence")]
public class LightTweenSequence : SequenceDelegate
{
	public override Sequence GetSequence(AlphaECS.ISystem system, Sequence sequencer, AlphaECS.IEntity sequenceTarget, AlphaECS.IEntity sequenceData, SequenceOptions options)
	{
		if (sequenceTarget.HasComponent<Light>() == false)
		{
			Debug.LogWarning("No target found for sequence " + name + " on entity " + sequenceTarget.Id);
			return null;
		}

		if (sequenceData.HasComponent<LightTarget>() == false)
		{
			Debug.LogWarning("No data found for sequence " + name + " on entity " + sequenceData.Id);
			return null;
		}

		var light = sequenceTarget.GetComponent<Light>();
		var lightTarget = sequenceData.GetComponent<LightTarget>();

		// The target position and rotation are read once here, so moving the LightTarget later
		// does not redirect the tweens.
		var tween1 = light.transform.DOMove(lightTarget.transform.position, options.Duration);
		var tween2 = light.transform.DORotate(lightTarget.transform.rotation.eulerAngles, options.Duration);

		var sequence = DOTween.Sequence();
		sequence.Join(tween1).Join(tween2);
		sequence.SetDelay(options.Delay);

		return sequence;
	}
}
