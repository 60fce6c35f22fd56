/*
 * Holds a wide flag and an array of puff particle objects.
 */
using AlphaECS.Unity;

using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;

public class DecorationParticleComponent : ComponentBehaviour {
    public bool isWide;
    public GameObject[] puffParticles;
}
