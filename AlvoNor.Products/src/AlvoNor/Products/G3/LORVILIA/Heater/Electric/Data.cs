/*
 * Electric heater data for this line, derived from the shared electric heater data; width, height
 * and depth are fixed at -1.0 regardless of any other state.
 */
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Math;
using LorsaRa.Physics;
using LorsaRa.Products.Specifications;
using System;
using LorsaRa.Products.Regulators;
using AlvoNor.Products.G3.LORVILIA.Heater.Electric;

namespace AlvoNor.Products.G3.LORVILIA.Heater.Electric
{
	public class Data : LorsaRa.Products.HVAC.Components.Heater.Electric.Data
	{
		#region Model3D-Data 

		public override double Width { get { return -1.0; } }
		public override double Height { get { return -1.0; } }
		public override double Depth { get { return -1.0; } }

		#endregion

		public new class Activator : LorsaRa.Products.HVAC.Components.Heater.Electric.Data.Activator
		{
			#region IActivator Members

			/// <summary>
			/// Ignores the deserialization data and returns a new Data, so nothing is read from
			/// data here.
			/// </summary>
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}

			#endregion
		}
	}
}
