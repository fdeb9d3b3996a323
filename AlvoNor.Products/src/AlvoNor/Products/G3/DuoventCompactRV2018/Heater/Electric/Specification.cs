/*
 * Electric heater specification whose name is the base name plus a space and a resource suffix. It
 * accepts only the G9 DIGIREG, MINIREG and Universal electric heater regulator specifications and
 * supplies no 3D appearance factory.
 */
namespace AlvoNor.Products.G3.DuoventCompactRV2018.Heater.Electric;

public class Specification : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
{
    #region Properties

    public override string Name => base.Name + " " + Properties.Resources.DuoventCompactRV_SpecificationName2018;

    #endregion

    #region Methods

    public override bool IsValidRegulator(LorsaRa.Products.Regulators.ISpecificationBase specification)
	{
		// Any other type, or null, gives false, because the is checks fail.
		return specification is G9.DIGIREG.ElectricHeater.Specification 
			|| specification is G9.MINIREG.ElectricHeater.Specification
			|| specification is G9.Universal.ElectricHeater.Specification;
	}

	protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
	{
		return null;
	}

	#region Classes

	public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Specification.Activator
	{
		public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
		{
			return new Specification();
		}
	}

	#endregion

	#endregion
}
