using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives a character's animation events; each ParticleEvent names the particle systems an event plays.
/// </summary>
public class AnimationEvents : MonoBehaviour
{
    public List<ParticleEvent> ParticleEvents = new List<ParticleEvent>();
}

[Serializable]
public class ParticleEvent
{
    public List<ParticleSystem> ParticleSystems = new List<ParticleSystem>();
}
