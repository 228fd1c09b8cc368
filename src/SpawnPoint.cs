/*
 * Gives random ground positions within its capture or patrol radius.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
	public float captureRange = 10f;

	public float patrolRange = 40f;

	public float GetCaptureRange()
	{
		return captureRange;
	}

	public Vector3 RandomPositionInCaptureZone()
	{
		return RandomPosition(captureRange);
	}

	public Vector3 RandomPatrolPosition()
	{
		return RandomPosition(patrolRange);
	}

	/// <summary>
	/// Angle and distance are drawn separately, so points crowd toward the centre instead of
	/// spreading evenly over the disc; height stays at the point's own.
	/// </summary>
	private Vector3 RandomPosition(float range)
	{
		float angle = Random.Range(0f, 2f * Mathf.PI);
		return transform.position + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * Random.Range(0f, range);
	}
}
