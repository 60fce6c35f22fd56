/*
 * Groups several stick decorations with their bottle object.
 */
using AlphaECS.Unity;
using UnityEngine;

public class StickDecorationGroup : ComponentBehaviour
{
    public StickDecorationComponent[] Stick;
    public GameObject Bottle;
}
