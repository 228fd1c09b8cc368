/*
 * Keeps the scene's actors, player and speed-limit zones behind a static instance that Awake sets,
 * and finds each actor's nearest enemy.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorManager : MonoBehaviour
{
	public const float SIGHT_RANGE = 150f;

	public static ActorManager instance;

	public SpeedLimitZone[] speedLimitZones = new SpeedLimitZone[0];

	public List<Actor> actors = new List<Actor>();

	public Actor player;

	private void Awake()
	{
		instance = this;
	}

	public static bool ActorsCanSeeEachOther(Actor a, Actor b)
	{
		return Vector3.Distance(a.CenterPosition(), b.CenterPosition()) < SIGHT_RANGE;
	}

	public static Actor GetNextTargetOfActor(Actor actor)
	{
		Actor nearest = null;
		float nearestDistance = float.MaxValue;
		// The sight check raises both points by one unit, so it matches a plain distance test
		// under 150 m. With equal distances the first listed actor wins, and with no enemy in
		// range the result is null.
		foreach (Actor other in instance.actors)
		{
			float distance = Vector3.Distance(actor.Position(), other.Position());
			if (other.team != actor.team && distance < nearestDistance && ActorsCanSeeEachOther(actor, other))
			{
				nearest = other;
				nearestDistance = distance;
			}
		}
		return nearest;
	}
}
