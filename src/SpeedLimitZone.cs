/*
 * A horizontal circle with a speed multiplier; IsInside ignores height and excludes the boundary
 * itself.
 */
using UnityEngine;

public class SpeedLimitZone : MonoBehaviour
{
	public float speedMultiplier = 0.5f;

	public float radius = 20f;

	public bool IsInside(Vector3 point)
	{
		return (point - transform.position).ToGround().magnitude < radius;
	}
}
