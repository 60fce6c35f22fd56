/*
 * Data-only ECS component pairing an input anchor with a trigger collider.
 */
using UnityEngine;
using AlphaECS;
using AlphaECS.Unity;

public class ObjectRetrieverComponent : ComponentBehaviour
{
    public InputAnchorComponent InputAnchor;
    public Collider TriggerArea;
}
