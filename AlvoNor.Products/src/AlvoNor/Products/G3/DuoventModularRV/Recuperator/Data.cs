/*
 * Recuperator data for this unit that always reports a rotational type and -1 for all three
 * dimensions. It takes its recuperation characteristic from the air inlet, giving null when there
 * is no inlet. CreateShapeDescription always returns null, and the Activator creates empty
 * instances for deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows.Characteristics.Recuperation;
using LorsaRa.Products;

namespace AlvoNor.Products.G3.DuoventModularRV.Recuperator;

public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
{
	public override double	Depth	=> -1;
	public override double	Height	=> -1;
	public override double	Width	=> -1;

	public override LorsaRa.Products.HVAC.Components.Recuperator.Type	Type	=> LorsaRa.Products.HVAC.Components.Recuperator.Type.Rotational;

	public ICharacteristic RecuperationCharacteristic	=> AirInlet?.RecuperationCharacteristic;

	public LorsaRa.Products.ShapeDescription CreateShapeDescription()
	{
		return null;
	}

	public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
	{
		public override object CreateObject( IDeserializationData data )
		{
			return new Data();
		}
	}
}
