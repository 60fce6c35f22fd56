/*
 * Stores default position, rotation and scale as Vector3 values, plus a reactive parent. It also
 * keeps a separate local position, local scale and a Quaternion local rotation.
 */
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

public class TransformDataComponent : ComponentBehaviour
{
	public Vector3 DefaultPosition;
	public Vector3 DefaultRotation;
	public Vector3 DefaultScale;
	public TransformReactiveProperty Parent;
	public Vector3 LocalPosition;
	public Quaternion LocalRotation;
	public Vector3 LocalScale;
}
