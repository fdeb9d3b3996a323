/*
 * Declares a thermal sensor data type for the remote controller, with an activator that creates a
 * new instance of it on deserialization.
 */
namespace AlvoNor.Products.G9.MINIREG.RemoteControler
{
	public class Data : LorsaRa.Products.HVAC.Components.Sensor.Thermal.Data
	{
		public new class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Data();
			}
		}
	}
}
