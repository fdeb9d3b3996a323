/*
 * Defines the damper data type used in the modular unit, with an activator that yields this
 * subclass during deserialization, so loaded dampers keep the fixed size overrides below.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using AlvoNor.Products.Properties;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.HVAC.Components.Damper;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;

namespace AlvoNor.Products.G3.DuoventModularDV.Damper
{
	/// <summary>
	/// Damper data for the modular unit; width, height and depth all return -1 because it has no
	/// geometry.
	/// </summary>
	public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
	{
		public class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
		{
			/// <summary>
			/// The data argument is not read; each call returns a new, empty instance.
			/// </summary>
			public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
			{
				return new Data();
			}
		}

		/// <summary>
		/// The size is a constant, so no shape description is read.
		/// </summary>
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
	}
}
