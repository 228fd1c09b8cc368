/*
 * Checks movement driven by squads: sprinting by a leader with a path, moving to an attack order
 * and resuming it after a combat detour, and the flag for approaching the capture zone. It also
 * covers temporary cover and strafing, patrol, following, dropped passengers, vehicle use under a
 * player leader, choosing a repair weapon and walking to a vehicle that moves.
 */
using UnityEngine;
using Xunit;

public class SquadRoutineTests : Scene
{
	[Fact]
	public void LeaderWithPathSprintsOnlyWithoutTarget()
	{
		AiActorController runner = NewSoldier(500f, 0f);
		AiActorController fighter = NewSoldier(0f, 0f);
		Attack(new Squad(runner), 500f, 100f);
		Attack(new Squad(fighter), 0f, 100f);
		// Set directly because, 200 m behind, the enemy lies past the 150 m range within which
		// ActorManager picks targets.
		fighter.SetTarget(NewActor(1, 0f, -200f));
		Engine.Run(0.5f);
		Assert.True(runner.isSprinting);
		Assert.True(fighter.HasTarget() && fighter.hasPath);
		Assert.False(fighter.isSprinting);
	}

	[Fact]
	public void LeaderMovesToOrderResumesItAfterDetourAndFlagsCaptureRing()
	{
		AiActorController leader = NewSoldier(0f, 0f);
		Squad.Order order = Attack(new Squad(leader), 0f, 100f);
		Engine.Run(0.3f);
		Vector3 move = leader.lastGotoRequest.destination;
		// The attack point has a 10 m capture range, so the first move is expected within 10 m of
		// the spawn point.
		Assert.True(Vector3.Distance(move, order.target.transform.position) <= 10f);
		Assert.False(leader.aboutToEnterCaptureZoneAttack);

		leader.MarkTakingFire(new Vector3(-1f, 0f, 0f));
		Engine.Frame();
		Assert.True(leader.combatMovementHasOverridenLeaderPath);
		// Like the cover test's move from 500 to 504, the detour is expected 4 m along the given
		// fire direction.
		Assert.Equal(new Vector3(-4f, 0f, 0f), leader.lastGotoRequest.destination);

		leader.transform.position = leader.lastGotoRequest.destination;
		Engine.Frame();
		// After the detour point is reached, the leader is expected back on the very same stored
		// move, not a newly drawn one.
		Assert.Equal(move, leader.lastGotoRequest.destination);
		Assert.False(leader.combatMovementHasOverridenLeaderPath);

		// The target is at z 100 with a 10 m capture range. At z 85, 15 m out, the flag is
		// expected set; at z 95, 5 m out and inside the ring, it is expected cleared.
		leader.transform.position = new Vector3(0f, 0f, 85f);
		Engine.Frame();
		Assert.True(leader.aboutToEnterCaptureZoneAttack);

		leader.transform.position = new Vector3(0f, 0f, 95f);
		Engine.Frame();
		Assert.False(leader.aboutToEnterCaptureZoneAttack);
	}

	[Fact]
	public void SoldierTakesCoverUnderFireAndStrafesCloseTargetUnderPlayer()
	{
		AiActorController shot = NewSoldier(500f, 0f);
		// A one-member squad has an AI leader, so Squad.AllowTakeTemporaryCover is true for it.
		new Squad(shot);
		shot.MarkTakingFire(new Vector3(1f, 0f, 0f));
		AiActorController attacker = NewSoldier(0f, 0f);
		// With the player as leader, AllowTakeTemporaryCover is false. The attacker, 20 m from its
		// enemy, is expected to strafe instead, toward a point 3 m from its start.
		new Squad(NewPlayer(0f, -10f), attacker);
		NewActor(1, 20f, 0f);
		Engine.Run(0.3f);
		Assert.True(shot.IsInTemporaryCover());
		Assert.Equal(new Vector3(504f, 0f, 0f), shot.lastGotoRequest.destination);
		Assert.True(attacker.IsStrafingTarget());
		Assert.False(attacker.IsInTemporaryCover());
		Assert.Equal(3f, Vector3.Distance(attacker.lastGotoRequest.destination, Vector3.zero), 3);
	}

	[Fact]
	public void PatrolFollowDroppedPassengersAndUnclaimedVehicleUnderPlayer()
	{
		AiActorController patroller = NewSoldier(0f, 0f);
		SpawnPoint patrolBase = NewSpawnPoint(0f, 100f);
		new Squad(patroller).order = new Squad.Order { type = Squad.Order.Type.PatrolBase, source = patrolBase };

		AiActorController leader = NewSoldier(1000f, 0f);
		AiActorController follower = NewSoldier(1030f, 0f);
		AiActorController dropped = NewSoldier(1030f, 30f);
		new Squad(leader, follower);
		Squad droppedSquad = new Squad(NewSoldier(2000f, 0f), dropped);
		Squad.Order order = Attack(droppedSquad, 2000f, 100f);
		// This flag makes Squad.Update leave dropped's following flag false, so dropped is
		// expected to head for the attack point itself.
		droppedSquad.passengersDroppedOutsideTransportVehicle = true;

		AiActorController rider = Driver(NewVehicle<Car>(2, 3000f, 0f));
		// The new squad sets the rider's squad to one with the player as leader and no squad
		// vehicle, and the rider is expected to leave the car.
		new Squad(NewPlayer(3000f, 50f), rider);
		Engine.Run(0.3f);

		Assert.True(Vector3.Distance(patroller.lastGotoRequest.destination, patrolBase.transform.position) <= patrolBase.patrolRange);
		// The follower starts 30 m from its leader and is expected to head for a point 3 m behind
		// it along -z.
		Assert.Equal(new Vector3(1000f, 0f, -3f), follower.lastGotoRequest.destination);
		Assert.True(Vector3.Distance(dropped.lastGotoRequest.destination, order.target.transform.position) <= 10f);
		Assert.False(rider.isSeated);
	}

	[Fact]
	public void RepairingSoldierTakesRepairWeaponAndBoarderWalksToMovedVehicle()
	{
		AiActorController mechanic = NewSoldier(0f, 0f);
		Weapon wrench = new Weapon();
		wrench.configuration.repair = true;
		// The default weapon comes first in the list, so picking the wrench means passing over the
		// active one.
		mechanic.actor.weapons.Add(mechanic.actor.activeWeapon);
		mechanic.actor.weapons.Add(wrench);
		mechanic.repairTarget = NewVehicle<Car>(1, 0f, 10f);
		new Squad(mechanic);

		Car car = NewVehicle<Car>(1, 500f, 30f);
		AiActorController boarder = NewSoldier(500f, 0f);
		new Squad(boarder);
		boarder.targetVehicle = car;
		Engine.Run(0.3f);
		Assert.Same(wrench, mechanic.actor.activeWeapon);
		Assert.Equal(car.transform.position, boarder.lastGotoRequest.destination);

		// After a 3 m shift, the boarder's destination is expected to stay at the car's old spot.
		car.transform.position = new Vector3(503f, 0f, 30f);
		Engine.Frame();
		Assert.Equal(new Vector3(500f, 0f, 30f), boarder.lastGotoRequest.destination);

		// After a 6 m shift from the first spot, the destination is expected to follow the car.
		car.transform.position = new Vector3(506f, 0f, 30f);
		Engine.Frame();
		Assert.Equal(car.transform.position, boarder.lastGotoRequest.destination);
	}
}
