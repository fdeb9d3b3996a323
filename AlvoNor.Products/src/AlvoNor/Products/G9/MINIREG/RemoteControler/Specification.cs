/*
 * Defines the MINIREG remote controller as a thermal sensor specification with its own resource
 * name, a deserialization activator and a schema symbol factory that adds a caption to the symbol.
 * Its type and price list key are refreshed each time it is set to its owner.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Sensor.Thermal;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.MINIREG.RemoteControler
{
	public class Specification : LorsaRa.Products.HVAC.Components.Sensor.Thermal.Specification, ISpecification
	{

		public override string Name
		{
			get
			{
				return Properties.Resources.MINIREG_RemoteControler_Name;
			}
		}

		public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}

		public void UpdateTypeAndPriceListKey()
		{
			Helper.SetPriceListKeyFromType(this);
		}

		protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
		{
			return new SchemaSymbolFactory(this);
		}

		/// <summary>
		/// The price list key is updated before the base call runs, and the base result is returned
		/// unchanged.
		/// </summary>
		protected override bool SetToOwner(bool updateAppearances)
		{
			UpdateTypeAndPriceListKey();
			return base.SetToOwner(updateAppearances);
		}
	}
}
