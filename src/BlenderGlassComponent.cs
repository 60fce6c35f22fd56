/*
 * Data-only component for a blender glass: an index, a 2D offset, an on flag and an alpha,
 * defaulting to on with alpha 1.
 */
using AlphaECS.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BlenderGlassComponent : ComponentBehaviour
{
    public int      Index;
    public Vector2 Offset;
    public bool     IsOn = true;
    public float    Alpha = 1;
}
