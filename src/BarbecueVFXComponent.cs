/*
 * References one ParticleSystem, the barbecue smoke.
 */
using AlphaECS.Unity;
using UnityEngine;

public class BarbecueVFXComponent : ComponentBehaviour
{
    public ParticleSystem SmokeParticle;
}
