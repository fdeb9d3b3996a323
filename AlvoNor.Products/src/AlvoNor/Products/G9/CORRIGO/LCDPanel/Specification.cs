/*
 * LCD panel specification: a thermal sensor specification named "LCD Panel" that uses its own
 * schema symbol factory. It refreshes the price-list key each time it is set to its owner.
 */
using System;

using LorsaRa.Common;

using LorsaRa.Data;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;
using LorsaRa.Products.HVAC.Components.Sensor.Thermal;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.CORRIGO.LCDPanel
{
	public class Specification : LorsaRa.Products.HVAC.Components.Sensor.Thermal.Specification, ISpecification
	{
		public override string Name
		{
			get { return "LCD Panel"; } 
		}

		public void UpdateTypeAndPriceListKey()
		{
			Helper.SetPriceListKeyFromType(this);
		}

		protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
		{
			return new SchemaSymbolFactory(this);
		}

		protected override bool SetToOwner(bool updateAppearances)
		{
			// The key is updated before the base SetToOwner runs, whereas the CORRIGO
			// specification updates after it.
			UpdateTypeAndPriceListKey();
			return base.SetToOwner(updateAppearances);
		}

		public class Activator : ContextualSpecification.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Specification();
			}
		}
	}
}
