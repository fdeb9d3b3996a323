/*
 * Direct evaporator data that reports -1 for width, height and depth instead of a measured size,
 * and whose CreateShapeDescription returns null, so the evaporator carries no shape of its own.
 * Its nested Activator builds an empty instance during deserialization.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using AlvoNor.Products.Properties;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.HVAC.Components.DirectEvaporator;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;

namespace AlvoNor.Products.G3.DuoventModularDV.DirectEvaporator
{
	public class Data : LorsaRa.Products.HVAC.Components.DirectEvaporator.Data
	{
		public class Activator : LorsaRa.Products.HVAC.Components.DirectEvaporator.Data.Activator
		{
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Data();
			}
		}

		public override double Width
		{
			get
			{
				return -1d;
			}
		}

		public override double Height
		{
			get
			{
				return -1d;
			}
		}

		public override double Depth
		{
			get
			{
				return -1d;
			}
		}

		public LorsaRa.Products.ShapeDescription CreateShapeDescription()
		{
			return null;
		}
	}
}
