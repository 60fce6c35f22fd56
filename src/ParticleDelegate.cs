/*
 * Abstract ScriptableObject base for pluggable particle collision behaviour.
 */
using UnityEngine;
using AlphaECS;

[System.Serializable]
public abstract class ParticleDelegate : ScriptableObject
{
    /// <summary>
    /// Receives the target entity, source system, object hit, collision event and emit parameters;
    /// subclasses decide the effect.
    /// </summary>
    public abstract void Execute(IEntity particleTarget, ParticleSystem particleSystem, GameObject hitObject, ParticleCollisionEvent collisionEvent, ParticleSystem.EmitParams emitOverride);
    /// <summary>
    /// Subclasses release whatever Execute set up.
    /// </summary>
    public abstract void Dispose();
}
