/*
 * Stick prefab and a ranged dip angle for one decoration.
 */
using AlphaECS.Unity;
using UnityEngine;

public class StickDecorationComponent : ComponentBehaviour
{
    public GameObject StickPrefab;
    public RangedFloat DipAngle;
}
