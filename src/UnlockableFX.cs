/*
 * Abstract ScriptableObject whose subclasses return locked and unlocked DOTween sequences for an
 * entity. It also holds a ShouldComplete flag.
 */
using AlphaECS;
using DG.Tweening;
using UnityEngine;

public abstract class UnlockableFX : ScriptableObject
{
	public bool ShouldComplete;
	public abstract Sequence GetLockedSequence(IEntity target);
	public abstract Sequence GetUnlockedSequence(IEntity target);
}
