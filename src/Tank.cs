/// <summary>
/// Adds nothing to Vehicle, so other code can tell it apart only by its type.
/// </summary>
public class Tank : Vehicle
{
}
