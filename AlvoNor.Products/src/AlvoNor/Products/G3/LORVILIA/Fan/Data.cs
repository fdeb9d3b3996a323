/*
 * Describes fan data for this product line by deriving from the shared fan data type and reporting
 * -1.0 for width, height and depth; its nested activator builds fresh instances during
 * deserialization.
 */
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Physics;
using LorsaRa.Products.Specifications;
using System;
using AlvoNor.Products.G3.LORVILIA.Fan;

namespace AlvoNor.Products.G3.LORVILIA.Fan
{
	public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
	{

		#region Model3D-Data

		public override double Width { get { return -1.0; } }
		public override double Height { get { return -1.0; } }
		public override double Depth { get { return -1.0; } }

		#endregion

		public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
		{
			#region IActivator Members

			/// <summary>
			/// The deserialization data is not read here; the caller always gets a newly
			/// constructed Data.
			/// </summary>
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}

			#endregion
		}
	}
}
