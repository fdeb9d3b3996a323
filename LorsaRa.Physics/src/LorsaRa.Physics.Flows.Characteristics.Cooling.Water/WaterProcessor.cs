namespace LorsaRa.Physics.Flows.Characteristics.Cooling.Water
{
    /// <summary>
    /// The water side of a water cooler; it works as that of a heater.
    /// </summary>
    public class WaterProcessor : Heating.Water.WaterProcessor
    {
    }
}
