/*
 * Describes an actuator component with no physical size: each dimension reports -1, port regions
 * are never rebuilt, and UpdatePortRegions does nothing. Its Activator creates this type when data
 * is deserialized.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;
using System;

namespace AlvoNor.Products.G3.EHR480.Actuator
{
	public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
	{
		public override double Depth => -1;

		public override double Height => -1;

		public override double Width => -1;

		protected override bool NeedToUpdatePortRegions(string propertyName)
		{
			return false;
		}

		public override void UpdatePortRegions()
		{
		}

		public new class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}

	}
}
