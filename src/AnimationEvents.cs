using System;
using System.Collections.Generic;
using AlphaECS;
using UnityEngine;
using Zenject;

/// <summary>
/// Receives a character's animation events; each ParticleEvent names the particle systems an event plays.
/// </summary>
public class AnimationEvents : MonoBehaviour
{
    [Inject]
    IEventSystem EventSystem { get; set; }

    public List<ParticleEvent> ParticleEvents = new List<ParticleEvent>();

    /// <summary>
    /// Plays the particle systems of the particle event at index.
    /// </summary>
    public void PlayParticles(int index)
    {
        ParticleEvents[index].ParticleSystems.ForEach(p => p.Play());
    }

    /// <summary>
    /// Hands the event on to the systems as an AnimationEventProxy.
    /// </summary>
    public void Proxy(AnimationEvent animationEvent)
    {
        EventSystem.Publish(new AnimationEventProxy(GetComponent<Animator>(), animationEvent));
    }
}

[Serializable]
public class ParticleEvent
{
    public List<ParticleSystem> ParticleSystems = new List<ParticleSystem>();
}
