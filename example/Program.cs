/*
 * Builds a small demo scene and steps it for three simulated seconds. The scene holds a player, a
 * four-seat car, a 0.6 speed-limit zone, a two-soldier squad that owns the car and an armed enemy
 * 80 m ahead. After each second it prints whether each soldier drives, rides or walks, and whether
 * it has a target.
 */
using System;
using UnityEngine;

// Added first because its Awake runs at once and sets ActorManager.instance, which the next lines
// and every Actor's Start rely on.
new GameObject().AddComponent<ActorManager>();
Actor player = NewActor(0, new Vector3(0f, 0f, -60f));
ActorManager.instance.player = player;
Car car = new GameObject().AddComponent<Car>();
for (int i = 0; i < 4; i++)
{
	car.seats.Add(new Seat { vehicle = car });
}
SpeedLimitZone zone = new GameObject().AddComponent<SpeedLimitZone>();
zone.speedMultiplier = 0.6f;
ActorManager.instance.speedLimitZones = new[] { zone };
AiActorController[] soldiers = { NewSoldier(new Vector3(3f, 0f, 0f)), NewSoldier(new Vector3(-3f, 0f, 1f)) };
Squad squad = new Squad(soldiers);
squad.squadVehicle = car;
Actor enemy = NewActor(1, new Vector3(10f, 0f, 80f));
enemy.activeWeapon = new Weapon();

for (int second = 1; second <= 3; second++)
{
	Engine.Run(1f);
	Console.WriteLine($"t = {Time.time:F1} s");
	foreach (AiActorController soldier in soldiers)
	{
		// isDriver is tested before isSeated because a driver is seated too.
		string seat = soldier.isDriver ? $"drives the car at speed multiplier {soldier.vehicleSpeedLimitMultiplier}" : soldier.isSeated ? "rides in the car" : "is on foot";
		string target = soldier.HasTarget() ? $"targets the enemy {soldier.targetDistance:F0} m away" : "has no target";
		Console.WriteLine($"  soldier {Array.IndexOf(soldiers, soldier) + 1} {seat} and {target}");
	}
	// A seated soldier's Position follows its seat's vehicle, so moving the car 12 m along z each
	// second moves riders with it.
	car.transform.position = car.transform.position + new Vector3(0f, 0f, 12f);
}

Actor NewActor(int team, Vector3 position)
{
	GameObject gameObject = new GameObject();
	gameObject.transform.position = position;
	Actor actor = gameObject.AddComponent<Actor>();
	actor.team = team;
	return actor;
}

// Reads the car captured from the top-level code, so it may run only after the car exists.
AiActorController NewSoldier(Vector3 position)
{
	Actor actor = NewActor(0, position);
	actor.activeWeapon = new Weapon();
	AiActorController soldier = actor.gameObject.AddComponent<AiActorController>();
	soldier.actor = actor;
	soldier.targetVehicle = car;
	return soldier;
}
