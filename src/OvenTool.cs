using System;
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

/// <summary>
/// Data-only ECS component for an oven tool: its type, smoke and oil particle arrays, and a box
/// collider.
/// </summary>
public class OvenTool : ComponentBehaviour
{
    public OvenToolType Type;
    /// <summary>
    /// Both arrays start empty rather than null, so looping over them on a new instance is safe.
    /// </summary>
    public ParticleSystem[] Smokes = new ParticleSystem[0];
    public ParticleSystem[] Oils = new ParticleSystem[0];
    public BoxCollider Constrain;
}
