/*
 * Panel rotation settings: reactive center and target transforms with plain wrappers, a range
 * limited to -360 to 360 that defaults to 0 to 0, spacing 30 and smoothing 5.
 */
using AlphaECS.Unity;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class RotatePanelComponent : ComponentBehaviour
{
    public TransformReactiveProperty center = new TransformReactiveProperty();
    /// <summary>
    /// Assigning through the wrappers sets the reactive Value, which notifies subscribers.
    /// </summary>
    public Transform Center { get { return this.center.Value; } set { this.center.Value = value; } }
	public TransformReactiveProperty target = new TransformReactiveProperty();
	public Transform Target { get { return this.target.Value; } set { this.target.Value = value; } }

	[MinMaxRange(-360f, 360f)]
	public RangedFloat range = new RangedFloat(0f, 0f);
	public int spacing = 30;
	public float smooth = 5f;
}
