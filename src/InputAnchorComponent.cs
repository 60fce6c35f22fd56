/*
 * Describes an input anchor: its transform, an InputAnchorAction, ranged X, Y and Z spreads that
 * each default to 0 to 0, and a radius that defaults to -1.
 */
using AlphaECS.Unity;
using UnityEngine.Serialization;
using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;

public class InputAnchorComponent : ComponentBehaviour
{
    public Transform InputAnchor;
    public InputAnchorAction InputAction;

    [MinMaxRange(-1f, 1f)]
    public RangedFloat SpreadX = new RangedFloat(0, 0);
    [MinMaxRange(-1f, 1f)]
    public RangedFloat SpreadY = new RangedFloat(0, 0);
    [MinMaxRange(-1f, 1f)]
    public RangedFloat SpreadZ = new RangedFloat(0, 0);
    public float Radius = -1f;
}
