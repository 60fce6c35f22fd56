/*
 * ECS component holding the state of a sliceable object: cut counts, shred number and thickness
 * values, slice and grate meshes with their Vector3Curve scale curves, a length with start and cut
 * points, and the knife used. CutLocalDirection turns the serialized SliceDirection into a unit
 * axis vector, while CurrentCutDirection is a separate field that is never updated here.
 */
using AlphaECS.Unity;
using AlphaECS;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FixedSliceableComponent : ComponentBehaviour
{
	public bool IsSlice;
	public int DefaultCuts;
	public int TotalCut;
	public int ShredNum;
	public int RemainingCut;
	public float DefaultThickness;
	public float Thickness;

	public Mesh SliceMesh;
	public Mesh GrateMesh;

	public float Length;
	public Vector3 StartPoint;
	public Vector3 CutPoint;
	public KnifeType CutKnife;

	public Vector3Curve SliceScaleCurve = new Vector3Curve();
	public Vector3Curve GrateScaleCurve = new Vector3Curve();
	public SliceDirection Direction;

	public Vector3 CutLocalDirection
	{
		get
		{
			// Stays the zero vector if Direction holds a value outside the six cases; for example,
			// Left yields (-1, 0, 0) and Backward yields (0, 0, -1).
			Vector3 direction = Vector3.zero;
			switch (Direction)
			{
				case SliceDirection.Up:
					direction = Vector3.up;
					break;
				case SliceDirection.Down:
					direction = -Vector3.up;
					break;
				case SliceDirection.Left:
					direction = -Vector3.right;
					break;
				case SliceDirection.Right:
					direction = Vector3.right;
					break;
				case SliceDirection.Forward:
					direction = Vector3.forward;
					break;
				case SliceDirection.Backward:
					direction = -Vector3.forward;
					break;
			}

			return direction;
		}
	}

	public Vector3 CurrentCutDirection;
}
