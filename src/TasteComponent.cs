/*
 * Component holding a taste score and good and bad scores limited to 0..1 in the Inspector. It
 * also holds a good range, a bad threshold and a per-Taste value dictionary.
 */
using AlphaECS;
using AlphaECS.Unity;
using System.Collections.Generic;
using UnityEngine;

public class TasteComponent : ComponentBehaviour
{
    public float TasteScore = 0f;
    [Range(0f, 1f)]
    public float TasteGoodScore;
    [Range(0f, 1f)]
    public float TasteBadScore;
    public RangedFloat TasteGoodRange;
    public float TasteBadThreshold;

	public Dictionary<Taste, float> Taste = new Dictionary<Taste, float>();
}
