/*
 * Data-only component that links a movable component to a target transform and tag, plus a
 * sequence delegate and sequence options.
 */
using AlphaECS.Unity;
using UnityEngine;

public class MovableTargetComponent : ComponentBehaviour
{
    public MovableComponent movableComponent;
    public Transform TargetTransform;
    public MovableTargetTag TargetTag;
    public SequenceDelegate SequenceDelegate;
    /// <summary>
    /// Starts with a default options instance instead of null.
    /// </summary>
    public SequenceOptions SequenceOptions = new SequenceOptions();
    public bool ActiveOnStart = true;
    public bool ActiveOnComplete = true;
}
