/// <summary>
/// Holds a halt strategy, infantry effectiveness that defaults to Yes, vehicle effectiveness that
/// defaults to No as the enum's first value, and repair and melee flags; CanRepair reads the repair
/// flag.
/// </summary>
public class Weapon
{
	public enum HaltStrategy
	{
		Never,
		PreferredAnyRange,
		PreferredLongRange,
		AlwaysLongRange
	}

	public enum Effectiveness
	{
		No,
		Yes,
		Preferred
	}

	public class Configuration
	{
		public HaltStrategy haltStrategy;

		public Effectiveness effInfantry = Effectiveness.Yes;

		public Effectiveness effVehicle;

		public bool repair;

		public bool melee;
	}

	public Configuration configuration = new Configuration();

	public bool CanRepair()
	{
		return configuration.repair;
	}
}
