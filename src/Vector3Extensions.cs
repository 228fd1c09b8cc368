/*
 * Removes the height component so distances and directions are measured in the horizontal plane.
 */
using UnityEngine;

public static class Vector3Extensions
{
	public static Vector3 ToGround(this Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}
}
