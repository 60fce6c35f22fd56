/*
 * Tablecloth cleaning data: a constraint box, clean-up particles, dirty spot prefabs and a pool, a
 * raycast count, and range minimum, maximum and angle.
 */
using AlphaECS.Unity;
using System.Collections.Generic;
using UnityEngine;

public class TableclothComponent : ComponentBehaviour
{
	public BoxCollider ConstrainArea;
	public ParticleSystem CleanUpParticle;
	public GameObject[] DirtySpotPrefabs;
    public List<GameObject> DirtySpotsPool;
    public int RaycastNum;
    public float RangeMin;
    public float RangeMax;
    public float RangeAngle;
}
