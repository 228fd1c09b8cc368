/*
 * Groups controllers, with the first member as leader, and gives them an optional shared vehicle
 * and order. The constructor points each AI member back at this squad. Squad is a plain class, so
 * Update runs only when a caller invokes it. Update sends an attacking AI leader that has no path
 * to a random capture-zone position, stores that position for ReissueLastMoveSegment, and then
 * recomputes each AI member's following flag. ContinueOnFoot unseats the seated AI members and
 * gives up the vehicle.
 */
using System.Collections.Generic;
using UnityEngine;

public class Squad
{
	public class Order
	{
		public enum Type
		{
			Attack,
			PatrolBase
		}

		public Type type;

		public SpawnPoint source;

		public SpawnPoint target;
	}

	public List<ActorController> members = new List<ActorController>();

	public Vehicle squadVehicle;

	public Order order;

	public bool passengersDroppedOutsideTransportVehicle;

	/// <summary>
	/// Null until Update first stores a position; until then ReissueLastMoveSegment does nothing.
	/// </summary>
	private Vector3? lastMoveSegment;

	public Squad(params ActorController[] members)
	{
		foreach (ActorController member in members)
		{
			this.members.Add(member);
			if (member is AiActorController ai)
			{
				ai.squad = this;
			}
		}
	}

	/// <summary>
	/// Throws for an empty squad; removing or reordering members changes the leader.
	/// </summary>
	public ActorController leader
	{
		get
		{
			return members[0];
		}
	}

	public bool pickingUpPassengers
	{
		get
		{
			// True as soon as any AI member is boarding the squad's own vehicle; always false when
			// there is no squad vehicle.
			foreach (ActorController member in members)
			{
				if (squadVehicle != null && member is AiActorController ai && ai.IsEnteringVehicle() && ai.targetVehicle == squadVehicle)
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool ShouldWaitForPassengers(Vehicle vehicle)
	{
		return vehicle == squadVehicle && pickingUpPassengers;
	}

	public void ContinueOnFoot()
	{
		foreach (ActorController member in members)
		{
			if (member.isSeated && member is AiActorController ai)
			{
				ai.LeaveVehicle(false);
			}
		}
		// The vehicle is cleared after the loop so members leave it first. The flag then stops
		// Update from marking anyone as following.
		squadVehicle = null;
		passengersDroppedOutsideTransportVehicle = true;
	}

	public bool HasPlayerLeader()
	{
		return leader.actor == ActorManager.instance.player;
	}

	public bool AllowTakeTemporaryCover()
	{
		return !HasPlayerLeader();
	}

	public void Update()
	{
		AiActorController ai = leader as AiActorController;
		// A leader that already has a path keeps its destination. An Attack order must carry a
		// target here, or the call fails.
		if (ai != null && !ai.HasPath() && order != null && order.type == Order.Type.Attack)
		{
			lastMoveSegment = order.target.RandomPositionInCaptureZone();
			ai.Goto(lastMoveSegment.Value, false);
		}
		foreach (ActorController member in members)
		{
			if (member is AiActorController follower)
			{
				// Only an AI member other than the leader, on foot, with no target vehicle and in
				// a squad whose passengers were not dropped counts as following; non-AI members
				// are skipped.
				follower.cachedIsFollowing = member != leader && !member.isSeated && !follower.HasTargetVehicle() && !passengersDroppedOutsideTransportVehicle;
			}
		}
	}

	public void ReissueLastMoveSegment()
	{
		// Sends the stored position again instead of drawing a new random one.
		if (lastMoveSegment.HasValue)
		{
			((AiActorController)leader).Goto(lastMoveSegment.Value, false);
		}
	}
}
