/*
 * Holds a vehicle's seats, with seat zero as the driver's, plus state flags and counters set from
 * outside. It answers queries about seats, the player and water.
 */
using System.Collections.Generic;
using UnityEngine;

public class Vehicle : MonoBehaviour
{
	public enum AiType
	{
		FollowRoute,
		Roam
	}

	public List<Seat> seats = new List<Seat>();

	public bool stuck;

	public AiType aiType;

	public float pathingRadius = 1f;

	public Squad claimingSquad;

	public Vector3 velocity;

	public bool inWater;

	public int trackingMissiles;

	public bool playerIsInside
	{
		get
		{
			Actor player = ActorManager.instance.player;
			return player != null && player.seat != null && player.seat.vehicle == this;
		}
	}

	public bool IsFull()
	{
		return GetEmptySeat(true) == null;
	}

	/// <summary>
	/// With exclusive false, the loop skips seat zero and offers it only when every other seat is
	/// taken. Example: with the driver's seat free and seat one taken, the loop finds nothing and
	/// the final check returns seat zero. Either way, null means full, and an empty seat list
	/// throws at that check.
	/// </summary>
	public Seat GetEmptySeat(bool exclusive)
	{
		foreach (Seat seat in seats)
		{
			if (seat.occupant == null && (exclusive || seat != seats[0]))
			{
				return seat;
			}
		}
		return seats[0].occupant == null ? seats[0] : null;
	}

	public Vector3 LocalVelocity()
	{
		// Velocity in the vehicle's own axes: x right, y up, z forward.
		return transform.InverseTransformDirection(velocity);
	}

	public bool IsWatercraft()
	{
		return this is Boat;
	}

	public bool IsInWater()
	{
		return inWater;
	}

	public bool IsBeingTrackedByMissile()
	{
		return trackingMissiles > 0;
	}
}
