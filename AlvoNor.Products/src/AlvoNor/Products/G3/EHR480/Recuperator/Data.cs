/*
 * Describes the heat recovery component: each dimension reports -1, the recuperator type is always
 * CounterFlow, and no shape description is produced. Its Activator creates this type on
 * deserialization.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Common.XML;
using System;

namespace AlvoNor.Products.G3.EHR480.Recuperator
{
	public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
	{
        public override double Depth => -1;

        public override double Height => -1;

        public override double Width => -1;

        public override LorsaRa.Products.HVAC.Components.Recuperator.Type Type => LorsaRa.Products.HVAC.Components.Recuperator.Type.CounterFlow;
		
		public LorsaRa.Products.ShapeDescription CreateShapeDescription()
		{
			return null;
		}

		public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}

	}
}
