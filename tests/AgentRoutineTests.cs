/*
 * Checks vehicle handling by AI controllers over simulated frames: boarding and splitting off,
 * speed-limit zones, countermeasure and flip timers, anti-stuck reversing, waiting for the player,
 * arcade turning, and aircraft attack runs and takeoff. Each test builds its scene with the Scene
 * helpers, advances the stub engine with Run or Frame and asserts on controller state.
 */
using UnityEngine;
using Xunit;

public class AgentRoutineTests : Scene
{
	[Fact]
	public void SoldiersBoardNearbyVehicleSplitOffWhenFullAndDropDeactivatedOne()
	{
		Car car = NewVehicle<Car>(2, 0f, 0f);
		AiActorController member = NewSoldier(-3f, 0f);
		AiActorController leader = NewSoldier(3f, 0f);
		AiActorController late = NewSoldier(0f, 20f);
		AiActorController other = NewSoldier(0f, -20f);
		// The leader is listed first, so it is members[0]. The two-seat car fits the leader and
		// member, which leaves late, 20 m away, without a seat.
		Squad squad = new Squad(leader, member, late);
		squad.squadVehicle = car;
		leader.targetVehicle = member.targetVehicle = late.targetVehicle = car;
		// This car is deactivated, and the soldier is expected to drop it as its target vehicle
		// within the first 0.2 s.
		other.targetVehicle = NewVehicle<Car>(2, 0f, -40f);
		other.targetVehicle.gameObject.SetActive(false);
		Engine.Run(0.2f);
		Assert.True(leader.isDriver);
		Assert.True(member.isSeated && !member.isDriver);
		Assert.True(late.IsEnteringVehicle());
		Assert.Null(other.targetVehicle);

		// Moved 3 m from the full car, late is expected after one frame to give up the vehicle and
		// end up outside the old squad.
		late.transform.position = new Vector3(0f, 0f, 3f);
		Engine.Frame();
		Assert.False(late.isSeated);
		Assert.Null(late.targetVehicle);
		Assert.NotSame(squad, late.squad);
		Assert.DoesNotContain(late, squad.members);
	}

	[Fact]
	public void DriverTakesLowestSpeedLimitOfZonesItIsIn()
	{
		AiActorController driver = Driver(NewVehicle<Car>(1, 0f, 0f));
		SpeedLimitZone slow = new GameObject().AddComponent<SpeedLimitZone>();
		SpeedLimitZone slower = new GameObject().AddComponent<SpeedLimitZone>();
		slow.speedMultiplier = 0.8f;
		slower.speedMultiplier = 0.5f;
		// Both zones keep the 20 m radius. At x 0 only slow covers the car, because slower is 30 m
		// off; at x 15 both do, each 15 m away; at x 100 neither does. The results are 0.8, then
		// the lower 0.5, then 1.
		slower.transform.position = new Vector3(30f, 0f, 0f);
		// Listing slower first rules out array order as the reason for the 0.5, because taking the
		// last zone that contains the car would give 0.8.
		ActorManager.instance.speedLimitZones = new[] { slower, slow };
		Engine.Frame();
		Assert.Equal(0.8f, driver.vehicleSpeedLimitMultiplier);

		driver.actor.seat.vehicle.transform.position = new Vector3(15f, 0f, 0f);
		Engine.Frame();
		Assert.Equal(0.5f, driver.vehicleSpeedLimitMultiplier);

		driver.actor.seat.vehicle.transform.position = new Vector3(100f, 0f, 0f);
		Engine.Frame();
		Assert.Equal(1f, driver.vehicleSpeedLimitMultiplier);
	}

	[Fact]
	public void CountermeasureTimerRunsDownOnlyWhileTrackedByMissile()
	{
		Helicopter helicopter = NewVehicle<Helicopter>(1, 0f, 0f);
		AiActorController driver = Driver(helicopter);
		// With no missile tracking the helicopter, the timer is expected to stay unfinished even
		// after 2 s.
		Engine.Run(2f);
		Assert.False(driver.countermeasureReactAction.TrueDone());

		// Once a missile tracks the helicopter, 1.6 s is expected to be enough for the timer to
		// run out.
		helicopter.trackingMissiles = 1;
		Engine.Run(1.6f);
		Assert.True(driver.countermeasureReactAction.TrueDone());
	}

	[Fact]
	public void LeaderLeavesFlippedVehicleAfterWait()
	{
		Car car = NewVehicle<Car>(2, 0f, 0f);
		AiActorController driver = Driver(car);
		// Only up is flipped; in the stub forward stays as it was, so the car reads as upside down
		// but facing the same way.
		car.transform.up = new Vector3(0f, -1f, 0f);
		Engine.Run(1f);
		Assert.True(car.stuck);
		Assert.True(driver.isSeated);

		// The driver is expected out within two more seconds, with the dropped-passenger flag that
		// Squad.ContinueOnFoot sets.
		Engine.Run(2f);
		Assert.False(driver.isSeated);
		Assert.True(driver.squad.passengersDroppedOutsideTransportVehicle);
	}

	[Fact]
	public void StuckCarReversesThenRepathsAndGroundedBoatIsLeft()
	{
		AiActorController driver = Driver(NewVehicle<Car>(1, 0f, 0f));
		// The stub has no physics, so the car stays at the origin while its squad is ordered 200 m
		// away. Reversing is expected to start between 2 s and 3 s and to be over by 5 s, counted
		// as one anti-stuck event.
		Attack(driver.squad, 0f, 200f);
		Engine.Run(2f);
		Assert.False(driver.forceAntiStuckReverse);

		Engine.Run(1f);
		Assert.True(driver.forceAntiStuckReverse);

		Engine.Run(2f);
		Assert.False(driver.forceAntiStuckReverse);
		Assert.Equal(1, driver.antiStuckEvents);
		Assert.True(driver.hasPath);

		// The boat's inWater flag is never set, so it sits grounded. It is expected to be marked
		// stuck and abandoned within 3 s with no reversing attempt.
		Boat boat = NewVehicle<Boat>(1, 500f, 0f);
		AiActorController sailor = Driver(boat);
		Attack(sailor.squad, 500f, 200f);
		Engine.Run(3f);
		Assert.True(boat.stuck);
		Assert.False(sailor.isSeated);
		Assert.Equal(0, sailor.antiStuckEvents);
	}

	[Fact]
	public void CarWaitsForApproachingPlayerAndArcadeCarChecksTurn()
	{
		AiActorController driver = Driver(NewVehicle<Car>(2, 0f, 0f));
		Attack(driver.squad, 0f, 200f);
		// The player stands 5 m from a car with a free second seat; once the player is 50 m away,
		// the driver is expected to stop waiting.
		Actor player = NewPlayer(5f, 0f).actor;
		Engine.Run(0.3f);
		Assert.True(driver.waitForPlayer);

		player.transform.position = new Vector3(50f, 0f, 0f);
		Engine.Frame();
		Assert.False(driver.waitForPlayer);

		// The attack point lies along +z, the car's default forward, so the dot product in
		// CanTurnTowards is positive. Turning the car to face -z makes it negative.
		ArcadeCar arcadeCar = NewVehicle<ArcadeCar>(1, 100f, 0f);
		AiActorController arcadeDriver = Driver(arcadeCar);
		Attack(arcadeDriver.squad, 100f, 200f);
		Engine.Run(0.3f);
		Assert.True(arcadeDriver.canTurnCarTowardsWaypoint);

		arcadeCar.transform.forward = new Vector3(0f, 0f, -1f);
		Engine.Frame();
		Assert.False(arcadeDriver.canTurnCarTowardsWaypoint);
	}

	[Fact]
	public void AircraftStartAttackRunsAndHelicopterWaitsForPassengers()
	{
		Helicopter helicopter = NewVehicle<Helicopter>(2, 0f, 0f);
		helicopter.seats[0].weapons.Add(new Weapon());
		AiActorController pilot = Driver(helicopter);
		AiActorController passenger = NewSoldier(0f, -50f);
		pilot.squad.members.Add(passenger);
		passenger.squad = pilot.squad;
		// Boarding the squad's own vehicle makes Squad.pickingUpPassengers true. While the
		// passenger is 50 m away, takeoff is expected to be held.
		passenger.targetVehicle = helicopter;
		NewActor(1, 0f, 100f);
		Engine.Run(3f);
		// A TimedAction reads done until it is started, so false here means a run was started and
		// is still timing.
		Assert.False(pilot.attackRunAction.TrueDone());
		Assert.False(pilot.helicopterTakeoffAction.TrueDone());

		passenger.transform.position = Vector3.zero;
		Engine.Run(2.5f);
		Assert.True(passenger.isSeated);
		Assert.True(pilot.helicopterTakeoffAction.TrueDone());

		// Both enemies are within the 150 m sight range, 123.7 m and 134.5 m away. The first plane
		// looks down about 14 degrees (a 30 m drop over 120 m) and the second about 48 degrees
		// (100 m over 90 m). Only the shallow one is expected to still be on a run.
		Airplane shallow = NewVehicle<Airplane>(1, 1000f, 0f, 30f);
		Airplane steep = NewVehicle<Airplane>(1, 2000f, 0f, 100f);
		shallow.seats[0].weapons.Add(new Weapon());
		steep.seats[0].weapons.Add(new Weapon());
		AiActorController shallowPilot = Driver(shallow);
		AiActorController steepPilot = Driver(steep);
		NewActor(1, 1000f, 120f);
		NewActor(1, 2000f, 90f);
		Engine.Run(0.3f);
		Assert.False(shallowPilot.attackRunAction.TrueDone());
		Assert.True(steepPilot.attackRunAction.TrueDone());
	}
}
