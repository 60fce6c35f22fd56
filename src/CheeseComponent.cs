/*
 * Cheese prefab, sprite variants, an added flag and a count starting at zero.
 */
using AlphaECS.Unity;
using UnityEngine;

public class CheeseComponent : ComponentBehaviour
{
    public GameObject CheesePrefab;
    public GameObject[] CheeseSpritePrefabs;
    public bool IsAdded;
    public int CheeseCount = 0;
}
