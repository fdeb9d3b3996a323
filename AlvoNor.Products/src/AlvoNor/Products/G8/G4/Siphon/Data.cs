/*
 * Derives a component's box size from a shape that holds three numbers, A, D and L. Width is the
 * shape's D, Height is A times 1.5 and Depth is A times 1.3, so L has no effect on the box. The
 * nested Shape writes its three values into serialized data, and its Activator reads them back
 * under the same keys. The outer Activator only creates an empty Data while deserializing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;

using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.Products.HVAC.Components;

using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Data;

namespace AlvoNor.Products.G8.G4.Siphon
{
	public class Data : LorsaRa.Products.HVAC.Components.Data
	{
		#region Properties

		/// <summary>
		/// This hides the base property with a typed view. When the base holds a shape of another
		/// type, the getter returns null, and Width, Height and Depth then throw
		/// NullReferenceException.
		/// </summary>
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

		public override double Width
		{
			get
			{
				return ShapeDescription.D;
			}
		}

		public override double Height
		{
			get
			{
				// Example: with A = 200, Height is 300 and Depth (below) is 260.
				return (ShapeDescription.A * 1.5);
			}
		}

		public override double Depth
		{
			get
			{
				return (ShapeDescription.A * 1.3);
			}
		}

		#endregion

		#region Constructors

		public Data()
		{

		}

		#endregion

		#region Activator

		/// <summary>
		/// Creates a fresh Data without reading anything from the deserialization data. Any filling
		/// of properties is left to the base activator.
		/// </summary>
		public class Activator : LorsaRa.Products.HVAC.Components.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}
		#endregion


		#region Shape Description

		public class Shape : ShapeDescription
		{
			#region Construction

			/// <summary>
			/// Select is deferred and never materialized. As a result, every enumeration of
			/// AvailableProperties calls CreateProperty again for each of the three names.
			/// </summary>
			private static readonly IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> _availableProperties = new[] { "A", "D", "L" }.Select(name => CreateProperty<Shape>(name));

			public Shape(params ImageAppearance[] shapesAppearances)
				: base(shapesAppearances)
			{
			}

			#endregion
			#region Activator

			public class Activator : ShapeDescription.Activator
			{
				public override object CreateObject(IDeserializationData data)
				{
					return new Shape();
				}

				/// <summary>
				/// Writes the backing fields directly, bypassing the setters and their SetValue
				/// call. Each key must match one written by Serialize.
				/// </summary>
				public override void FillProperties(IDeserializationData data, object item)
				{
					base.FillProperties(data, item);
					(item as Shape)._a = (double)data.GetPropertyValue("A");
					(item as Shape)._d = (double)data.GetPropertyValue("D");
					(item as Shape)._l = (double)data.GetPropertyValue("L");
				}
			}

			#endregion 

			public override IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> AvailableProperties
			{
				get { return _availableProperties; }
			}

			public double A
			{
				get { return _a; }
				// SetValue receives the property name, whether the value differs from the stored
				// one, the new value and the field by reference. D and L follow the same pattern.
				set { SetValue("A", value != _a, value, ref _a, true); }
			}

			public double D
			{
				get { return _d; }
				set { SetValue("D", value != _d, value, ref _d, true); }
			}

			public double L
			{
				get { return _l; }
				set { SetValue("L", value != _l, value, ref _l, true); }
			}

			/// <summary>
			/// The keys "A", "D" and "L" must stay identical to those read in
			/// Activator.FillProperties, or round-tripping fails.
			/// </summary>
			public override void Serialize(ISerializationData data)
			{
				base.Serialize(data);
				data.AddValueType(_a, "A");
				data.AddValueType(_d, "D");
				data.AddValueType(_l, "L");
			}

			private double _a;
			private double _d;
			private double _l;
		}

		#endregion
	}
}
