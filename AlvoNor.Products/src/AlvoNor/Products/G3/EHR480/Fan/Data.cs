/*
 * Describes a fan component whose dimensions all report -1 and whose CreateShapeDescription
 * returns null. Its Activator creates this type during deserialization.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products.HVAC.Components.Fan;
using System;

namespace AlvoNor.Products.G3.EHR480.Fan
{
	public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
	{
        public override double Width => -1;

        public override double Height => -1;

        public override double Depth => -1;

        public LorsaRa.Products.ShapeDescription CreateShapeDescription()
        {
            return null;
        }

        public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}
	}

}
