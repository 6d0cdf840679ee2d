/// <summary>
/// A stock bus of the database. The purchase and accessory logic comes from BusData; model is
/// the name shown in the garage.
/// </summary>
public class Bus : BusData
{
    public string model;
}
