/*
 * Component holding a SimpleMesh that Unity does not serialize, so it must be assigned at runtime.
 */
using System;
using AlphaECS.Unity;
using UnityEngine;

public class ShapeComponent : ComponentBehaviour
{
    [NonSerialized] public SimpleMesh ShapeMesh;
}
