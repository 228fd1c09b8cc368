/*
 * Checks how AI soldiers pick and fight targets. The first test covers keeping a current target
 * over a nearer one, switching when that target boards a vehicle, and dropping targets out of
 * range. The second covers halting, going prone, focus distances and melee charging according to
 * weapon settings. Its setups sit 1000 m apart along x, far beyond the 150 m sight range, so they
 * cannot see each other.
 */
using UnityEngine;
using Xunit;

public class CombatRoutineTests : Scene
{
	[Fact]
	public void SoldierPicksKeepsAndDropsTargets()
	{
		AiActorController soldier = NewSoldier(0f, 0f);
		Actor far = NewActor(1, 0f, 50f);
		Engine.Run(0.3f);
		Assert.Same(far, soldier.target);

		// A nearer enemy at 20 m is not expected to replace the current target at 50 m within 4 s.
		Actor near = NewActor(1, 0f, 20f);
		Engine.Run(4f);
		Assert.Same(far, soldier.target);

		// far now sits in a car at its own spot, so its position does not change, yet the soldier
		// is expected to switch to near within 3.5 s.
		Car car = NewVehicle<Car>(1, 0f, 50f);
		car.seats[0].occupant = far;
		far.seat = car.seats[0];
		Engine.Run(3.5f);
		Assert.Same(near, soldier.target);

		// Moving the car moves far too, since a seated actor reports its vehicle's position. Both
		// end 500 m off, past the 150 m sight range.
		car.transform.position = near.transform.position = new Vector3(0f, 0f, 500f);
		Engine.Run(3.5f);
		Assert.Null(soldier.target);
	}

	/// <summary>
	/// Puts an armed soldier and one enemy straight ahead along z at the given distance, both
	/// sharing x.
	/// </summary>
	private static AiActorController Engage(float x, float distance, Weapon.HaltStrategy haltStrategy, Weapon.Effectiveness effectiveness)
	{
		AiActorController soldier = NewSoldier(x, 0f);
		soldier.actor.activeWeapon.configuration.haltStrategy = haltStrategy;
		soldier.actor.activeWeapon.configuration.effInfantry = effectiveness;
		NewActor(1, x, distance);
		return soldier;
	}

	[Fact]
	public void SoldierHaltsByStrategyGoesProneFocusesAndCharges()
	{
		AiActorController preferred = Engage(0f, 40f, Weapon.HaltStrategy.PreferredAnyRange, Weapon.Effectiveness.Preferred);
		AiActorController standard = Engage(1000f, 40f, Weapon.HaltStrategy.PreferredAnyRange, Weapon.Effectiveness.Yes);
		AiActorController close = Engage(2000f, 40f, Weapon.HaltStrategy.AlwaysLongRange, Weapon.Effectiveness.Yes);
		AiActorController far = Engage(3000f, 60f, Weapon.HaltStrategy.AlwaysLongRange, Weapon.Effectiveness.Yes);
		AiActorController shot = Engage(4000f, 60f, Weapon.HaltStrategy.AlwaysLongRange, Weapon.Effectiveness.Yes);
		// Taking fire from +z is expected to keep this soldier from halting, unlike the same 60 m
		// setup without fire.
		shot.MarkTakingFire(Vector3.forward);
		AiActorController proneMover = Engage(5000f, 60f, Weapon.HaltStrategy.PreferredAnyRange, Weapon.Effectiveness.Yes);
		// An attack order 100 m behind gives this soldier a path away from its enemy, yet it is
		// still expected to halt.
		Attack(new Squad(proneMover), 5000f, -100f);
		AiActorController charger = Engage(6000f, 20f, Weapon.HaltStrategy.Never, Weapon.Effectiveness.Yes);
		charger.actor.activeWeapon.configuration.melee = true;
		Engine.Run(1f);

		Assert.True(preferred.IsHalted());
		Assert.False(standard.IsHalted());
		// The same AlwaysLongRange weapon is expected to keep moving at 40 m but to halt and go
		// prone at 60 m.
		Assert.False(close.IsHalted() || close.Prone());
		Assert.True(far.IsHalted() && far.Prone());
		Assert.False(shot.IsHalted());
		Assert.True(proneMover.IsHalted());
		Assert.False(charger.IsHalted());
		// The melee charger is expected to head for a point 1 m short of its enemy at z 20.
		Assert.Equal(new Vector3(6000f, 0f, 19f), charger.lastGotoRequest.destination);
		Assert.True(charger.isSprinting);
		// The huge-vehicle focus is expected at the full 40 m target distance, with the infantry
		// and vehicle focus points progressively closer to the soldier.
		Assert.Equal(40f, preferred.hugeVehicleFocus.distance);
		Assert.True(preferred.infantryFocus.distance < preferred.vehicleFocus.distance && preferred.vehicleFocus.distance < 40f);
	}
}
