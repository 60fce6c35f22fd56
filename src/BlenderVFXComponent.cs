/*
 * Lists the GameObjects for the blender's overflow particles.
 */
using AlphaECS.Unity;
using UnityEngine;

public class BlenderVFXComponent : ComponentBehaviour
{
    public GameObject[] overflowParticles;
}
