/*
 * Serves as the base for the test classes. Its constructor resets the engine and adds a fresh
 * ActorManager, so each test starts at time zero with an empty actor list. Its helpers create
 * armed actors, AI soldiers, a player, vehicles with bare seats, spawn points, attack orders and
 * seated drivers.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Scene
{
	/// <summary>
	/// xUnit runs this before each test. With the assembly attribute keeping tests sequential, no
	/// two running tests share the static Engine, Time and ActorManager.instance.
	/// </summary>
	public Scene()
	{
		Engine.Reset();
		new GameObject().AddComponent<ActorManager>();
	}

	public static Actor NewActor(int team, float x, float z, float y = 0f)
	{
		GameObject gameObject = new GameObject();
		gameObject.transform.position = new Vector3(x, y, z);
		Actor actor = gameObject.AddComponent<Actor>();
		actor.team = team;
		// Every actor made here carries a default weapon.
		actor.activeWeapon = new Weapon();
		return actor;
	}

	public static AiActorController NewSoldier(float x, float z)
	{
		Actor actor = NewActor(0, x, z);
		AiActorController soldier = actor.gameObject.AddComponent<AiActorController>();
		soldier.actor = actor;
		return soldier;
	}

	public static ActorController NewPlayer(float x, float z)
	{
		// The player gets a plain ActorController, not an AI one, so a squad it leads has no AI
		// leader.
		ActorManager.instance.player = NewActor(0, x, z);
		ActorController controller = ActorManager.instance.player.gameObject.AddComponent<ActorController>();
		controller.actor = ActorManager.instance.player;
		return controller;
	}

	public static T NewVehicle<T>(int seats, float x, float z, float y = 0f) where T : Vehicle, new()
	{
		GameObject gameObject = new GameObject();
		gameObject.transform.position = new Vector3(x, y, z);
		T vehicle = gameObject.AddComponent<T>();
		for (int i = 0; i < seats; i++)
		{
			vehicle.seats.Add(new Seat { vehicle = vehicle });
		}
		return vehicle;
	}

	public static SpawnPoint NewSpawnPoint(float x, float z)
	{
		SpawnPoint spawnPoint = new GameObject().AddComponent<SpawnPoint>();
		spawnPoint.transform.position = new Vector3(x, 0f, z);
		return spawnPoint;
	}

	public static Squad.Order Attack(Squad squad, float x, float z)
	{
		squad.order = new Squad.Order { type = Squad.Order.Type.Attack, target = NewSpawnPoint(x, z) };
		return squad.order;
	}

	/// <summary>
	/// Places the soldier on the vehicle and runs 0.2 s, two frames at the stub's 0.1 s step, in a
	/// one-member squad that owns the vehicle. The assertion fails the test unless the soldier took
	/// seat zero.
	/// </summary>
	public static AiActorController Driver(Vehicle vehicle)
	{
		AiActorController driver = NewSoldier(0f, 0f);
		driver.transform.position = vehicle.transform.position;
		new Squad(driver).squadVehicle = vehicle;
		driver.targetVehicle = vehicle;
		Engine.Run(0.2f);
		Assert.True(driver.isDriver);
		return driver;
	}
}
