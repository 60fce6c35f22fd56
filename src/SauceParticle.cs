/*
 * Plain class, not a component, recording which particle system emitted a particle, what it hit
 * and how often it collided.
 */
using UnityEngine;

public class SauceParticle
{
    public ParticleSystem Origin;
    public GameObject HitObject;
    public int CollisionCount;

    /// <summary>
    /// Starts the collision count at zero.
    /// </summary>
    public SauceParticle(ParticleSystem origin, GameObject hitObject)
    {
        Origin = origin;
        HitObject = hitObject;
        CollisionCount = 0;
    }
}
