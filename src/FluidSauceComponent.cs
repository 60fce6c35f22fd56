/*
 * Sauce particle prefab, a warm-up count defaulting to 7, and sauce and mush colours.
 */
using AlphaECS.Unity;
using UnityEngine;

public class FluidSauceComponent : ComponentBehaviour
{
	public GameObject SauceParticlePrefab;
	public int WarmUpCount = 7;
    public Color SauceColor;
    public Color MushColor;
}
