/*
 * Water heater specification whose name is the base name plus a space and a resource suffix. It
 * supplies no 3D appearance factory and does not override regulator validation.
 */
namespace AlvoNor.Products.G3.DuoventCompactRV2018.Heater.Water;

public class Specification : LorsaRa.Products.HVAC.Components.Heater.Water.Specification
{
	#region Properties

	public override string Name => base.Name + " " + Properties.Resources.DuoventCompactRV_SpecificationName2018;

	#endregion

	protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
	{
		return null;
	}

	#region Classes

	public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Water.Specification.Activator
	{
		public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
		{
			return new Specification();
		}
	}

	#endregion
}
