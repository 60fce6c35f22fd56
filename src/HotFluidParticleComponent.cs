/*
 * Data-only ECS component for hot liquid effects: static and size-over-lifetime particle arrays,
 * surface and bottom particle prefabs with counts and runtime pools, plus links to temperature,
 * water and absorber components.
 */
using System.Collections.Generic;
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class HotFluidParticleComponent : ComponentBehaviour
{
    public ParticleSystem [] StaticParticles;
    public ParticleSystem[] LifeTimeSizeParticles;  
    public int SurfaceParticleNum;
    public GameObject SurfaceParticlePrefab;
    /// <summary>
    /// Runtime pool keyed by particle system; Unity does not serialize dictionaries, so it starts
    /// empty each run.
    /// </summary>
    public Dictionary<ParticleSystem, GameObject> SurfaceParticlePool = new Dictionary<ParticleSystem, GameObject>();
    /// <summary>
    /// A bottom particle count paired with BottomParticlePrefab, mirroring the surface pair above.
    /// </summary>
    public int BottomParticleNum;
    public GameObject BottomParticlePrefab;
    public Dictionary<ParticleSystem, GameObject> BottomParticlePool = new Dictionary<ParticleSystem, GameObject>();
    public TemperatureComponent Temperature;
    public WaterComponent Water;
    public AbsorberComponent Absorb;
}
