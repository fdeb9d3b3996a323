/*
 * Describes a filter component with every dimension reported as -1 and a null shape description.
 * Its Activator creates this type on deserialization.
 */
using System;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.EHR480.Filter
{
	public class Data : LorsaRa.Products.HVAC.Components.Filter.Data
	{
        public override double Depth => -1;

        public override double Height => -1;

        public override double Width => -1;

        public LorsaRa.Products.ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}

	}
}
