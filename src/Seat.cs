/*
 * Links a vehicle and its occupant, and holds any weapons mounted at that seat.
 */
using System.Collections.Generic;

public class Seat
{
	public Vehicle vehicle;

	public Actor occupant;

	public List<Weapon> weapons = new List<Weapon>();

	public bool HasAnyMountedWeapons()
	{
		return weapons.Count > 0;
	}
}
