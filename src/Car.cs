/// <summary>
/// Adds nothing to Vehicle and differs from the other vehicle types only by its type.
/// </summary>
public class Car : Vehicle
{
}
