/*
 * Tells whether a stored transform snapshot still matches a live Transform.
 */
using UnityEngine;

public static class VertexsDataExtensions
{

	public static bool SameAs(this VertexsData data, Transform target)
	{
		// Position and rotation are world values, and scale is local.
		if (data.Target == target && data.Parent == target.parent && data.Position == target.position && data.Rotation == target.rotation && data.LocalScale == target.localScale)
		{
			return true;
		}
		return false;
	}

}
