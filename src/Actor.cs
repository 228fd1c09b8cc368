/*
 * A team member that adds itself to ActorManager's list at its first frame and, while seated,
 * reports its vehicle's position as its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class Actor : MonoBehaviour
{
	public int team;

	public Seat seat;

	public Weapon activeWeapon;

	public List<Weapon> weapons = new List<Weapon>();

	public bool parachuteDeployed;

	private void Start()
	{
		ActorManager.instance.actors.Add(this);
	}

	public Vector3 Position()
	{
		return seat != null ? seat.vehicle.transform.position : transform.position;
	}

	public Vector3 CenterPosition()
	{
		return Position() + Vector3.up;
	}

	public bool CanEnterSeat()
	{
		return seat == null && !parachuteDeployed;
	}
}
