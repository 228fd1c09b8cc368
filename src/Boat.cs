/// <summary>
/// Adds nothing to Vehicle; Vehicle.IsWatercraft reports true for this type.
/// </summary>
public class Boat : Vehicle
{
}
