/*
 * Settings for a trigger area: replacement drag values, affected layers, trigger collider and
 * interactable.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class AreaEffectorComponent : ComponentBehaviour
{
    public float Drag;
    public float AngularDrag;
    public LayerMask Layers;
    public Collider TriggerArea;

    public InteractableComponent InteractableArea;
}
