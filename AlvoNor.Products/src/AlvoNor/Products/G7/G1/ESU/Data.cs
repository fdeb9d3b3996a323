/*
 * Describes a water mixing valve product whose size comes from a two-value Shape: Depth reads L,
 * while Width and Height return -1. CreateShapeDescription supplies default D and L with no image
 * appearance. UpdatePortRegions uses D for one region shared by the inlet and exhaust ports.
 * Serialize and Shape.Activator exchange the values under the keys L and D.
 */
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G7.G1.ESU
{
	public class Data : LorsaRa.Products.HVAC.Components.WaterMixingValve.Data
	{

		public new Shape ShapeDescription
		{
			get
			{
				return base.ShapeDescription as Shape;
			}
			set
			{
				base.ShapeDescription = value;
			}
		}

		public override double Depth
		{
			get
			{
				// Throws when ShapeDescription is null or not a Shape.
				return ShapeDescription.L;
			}
		}

		public override double Height
		{
			get
			{
				return -1;
			}
		}

		public override double Width
		{
			get
			{
				return -1;
			}
		}

		/// <exclude />
		public LorsaRa.Products.ShapeDescription CreateShapeDescription()
		{
			return new Shape()
			{
				D = 0.022,
				L = 0.76
			};
		}

		public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
		{
			// Only the shape, InletData and ExhaustData are tested; their InputPortData and
			// OutputPortData must already exist.
			if (ShapeDescription == null || InletData == null || ExhaustData == null)
			{
				return;
			}

			// One Ellipse from D, 0.022 by default, serves all four ports.
			Ellipse region = new Ellipse(ShapeDescription.D);
			this.InletData.InputPortData.Region = region;
			this.InletData.OutputPortData.Region = region;
			this.ExhaustData.InputPortData.Region = region;
			this.ExhaustData.OutputPortData.Region = region;
		}

		/// <exclude />
		public class Activator : LorsaRa.Products.HVAC.Components.WaterMixingValve.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}

		/// <exclude />
		public class Shape : LorsaRa.Products.ShapeDescription
		{

			private double _l;

			private double _d;

			private static readonly IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> _availableProperties;

			static Shape()
			{
				_availableProperties = new string[] { "L", "D" }.
					Select(name => CreateProperty<Shape>(name));
			}

			public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances)
			{
			}

			/// <exclude />
			public override IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> AvailableProperties
			{
				get
				{
					return _availableProperties;
				}
			}

			/// <exclude />
			public double D
			{
				get
				{
					return _d;
				}
				set
				{
					SetValue(value != _d, value, ref _d);
				}
			}

			/// <exclude />
			public double L
			{
				get
				{
					return _l;
				}
				set
				{
					SetValue(value != _l, value, ref _l);
				}
			}

			/// <exclude />
			public override void Serialize(ISerializationData data)
			{
				base.Serialize(data);
				// Writes the fields under L and D, the same keys FillProperties reads.
				data.AddValueType(_l, "L");
				data.AddValueType(_d, "D");
			}

			/// <exclude />
			public class Activator : LorsaRa.Products.ShapeDescription.Activator
			{
				public override object CreateObject(IDeserializationData data)
				{
					return new Shape();
				}

				public override void FillProperties(IDeserializationData data, object item)
				{
					// Values go through the setters, so SetValue runs for each; each stored value
					// must unbox as a double.
					base.FillProperties(data, item);
					(item as Shape).D = (double)data.GetPropertyValue("D");
					(item as Shape).L = (double)data.GetPropertyValue("L");
				}
			}
		}
	}
}
