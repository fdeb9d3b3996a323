/*
 * Pressure sensor component data whose width, height and depth are all fixed at -1.
 */
namespace LorsaRa.Products.HVAC.Components.Sensor.Pressure
{
	public class
		Data : Components.Data
	{
		public Data() { }

		public override double Width { get { return -1; } }

		public override double Height { get { return -1; } }

		public override double Depth { get { return -1; } }
	}
}
