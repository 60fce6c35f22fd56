/*
 * Sponge particles, width and height, a clean frequency and an active flag starting false.
 */
using AlphaECS.Unity;
using UnityEngine;

public class SpongeComponent : ComponentBehaviour
{
    public ParticleSystem[] SpongeParticles;
	public int Width;
	public int Height;
	public float CleanFrequency;
    public bool IsActive = false;
}
