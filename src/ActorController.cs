/*
 * Derives seated and driver state from the actor's seat; a vehicle's seat zero is the driver's.
 */
using UnityEngine;

public class ActorController : MonoBehaviour
{
	public Actor actor;

	public bool isSeated
	{
		get
		{
			return actor.seat != null;
		}
	}

	public bool isDriver
	{
		get
		{
			return isSeated && actor.seat == actor.seat.vehicle.seats[0];
		}
	}
}
