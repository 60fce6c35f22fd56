/*
 * Plain data bag of vertices, endpoints, a release flag, a camera, a plane and a knife type.
 */
using UnityEngine;

public class SliceData
{
	public Vector3[] Vertices;
	public Vector3 Start;
	public Vector3 End;
	public bool Release;

	public Camera Camera;
	public Plane Plane;
	public KnifeType KnifeType;
}
