/*
 * Abstract ScriptableObject base for building DOTween sequences.
 */
using DG.Tweening;
using AlphaECS;
using UnityEngine;
using System;

[System.Serializable]
public abstract class SequenceDelegate : ScriptableObject
{
    /// <summary>
    /// Given the calling system, a parent sequence, a target entity, a data entity and options,
    /// returns a Sequence; each subclass decides its steps.
    /// </summary>
    public abstract Sequence GetSequence(ISystem system, Sequence parentSequence, IEntity sequenceTarget, IEntity sequenceData, SequenceOptions options);
}
