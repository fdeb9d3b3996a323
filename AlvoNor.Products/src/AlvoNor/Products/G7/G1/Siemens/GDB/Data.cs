/*
 * Describes an actuator whose only geometry is a fixed shaft port region. Its Depth, Height and
 * Width all report -1 instead of real sizes.
 */
using System;
using LorsaRa;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Physics;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Electrical.Components;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;
using Specification = LorsaRa.Products.Electrical.Components.Actuator.Specification;
using LorsaRa.Math;

namespace AlvoNor.Products.G7.G1.Siemens.GDB
{
	public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
	{
		#region Properties

		public override double Depth => -1;

		public override double Height => -1;

		public override double Width => -1;

		#endregion

		#region Methods

		/// <summary>
		/// Returning false for every property name means no property change asks for the port
		/// regions to be rebuilt.
		/// </summary>
		protected override bool NeedToUpdatePortRegions(string propertyName)
		{
			return false;
		}

		public override void UpdatePortRegions()
		{
			if (this.ShaftPortData == null)
			{
				return;
			}

			// When shaft port data exists, the region is always this same fixed Ellipse and does
			// not depend on any property.
			ShaftPortData.Region = new Ellipse(0.0127);
		}

		#endregion

		#region Activator Class

		public new class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}

		#endregion
	}
}
