/*
 * A car whose CanTurnTowards holds when the flattened offset lies less than 90 degrees from its
 * forward direction.
 */
using UnityEngine;

public class ArcadeCar : Vehicle
{
	public bool CanTurnTowards(Vector3 delta)
	{
		return Vector3.Dot(transform.forward, delta.ToGround()) > 0f;
	}
}
