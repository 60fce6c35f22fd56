/*
 * Parameters for placing objects on a circle, each kept in a reactive property with a plain
 * property wrapper, plus a command that signals a rearrange.
 */
using AlphaECS.Unity;
using UnityEngine;

using UniRx;
using UniRx.Triggers;

using ObservableExtensions = UniRx.ObservableExtensions;

public class CircularLayoutComponent : ComponentBehaviour
{
    /// <summary>
    /// Carries no payload; executing it only notifies subscribers.
    /// </summary>
    public ReactiveCommand rearrangeCommand = new ReactiveCommand();
    public TransformReactiveProperty center = new TransformReactiveProperty();
    /// <summary>
    /// Reads and writes go through center.Value, so assigning Center notifies center's subscribers,
    /// though assigning an equal value raises no notification.
    /// </summary>
    public Transform Center { get { return this.center.Value; } set { this.center.Value = value; } }

    /// <summary>
    /// Defaults are 475 for distance, 30 for angle, 0 for offset and true for clockwise.
    /// </summary>
    public FloatReactiveProperty distance = new FloatReactiveProperty(475f);
    public float Distance { get { return this.distance.Value; } set { this.distance.Value = value; } }

    public FloatReactiveProperty angle = new FloatReactiveProperty(30f);
    public float Angle { get { return this.angle.Value; } set { this.angle.Value = value; } }

    public FloatReactiveProperty offset = new FloatReactiveProperty();
    public float Offset { get { return this.offset.Value; } set { this.offset.Value = value; } }

    public BoolReactiveProperty isClockwise = new BoolReactiveProperty(true);
    public bool IsClockwise { get { return this.isClockwise.Value; } set { this.isClockwise.Value = value; } }
}
