/*
 * References the skewer rocker GameObject.
 */
using AlphaECS.Unity;
using UnityEngine;

public class SkewerRotateComponent : ComponentBehaviour
{
    public GameObject SkewerRocker;
}
