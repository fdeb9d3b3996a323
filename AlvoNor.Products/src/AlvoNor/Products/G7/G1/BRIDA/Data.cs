/*
 * Describes a flange connector product whose size and port openings come from a six-value Shape.
 * Width and Height both read Shape.A and Depth reads Shape.B, so a shape must be set before any of
 * them is read: a null ShapeDescription makes them throw a NullReferenceException.
 * CreateShapeDescription supplies default values with a relative image reference, and
 * UpdatePortRegions turns Shape.D into the region shared by both ports. Serialize and the nested
 * Shape.Activator use the same six keys, so each value written under a key is read back under that
 * key.
 */
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using System;
using System.Collections.Generic;
using System.Linq;


namespace AlvoNor.Products.G7.G1.BRIDA
{
	public class Data : LorsaRa.Products.HVAC.Components.FlangeConnector.Data
	{

		/// <summary>
		/// Narrows the base property to Shape; a base description of any other type reads as null
		/// through the as cast.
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

		public override double Depth
		{
			get
			{
				return ShapeDescription.B;
			}
		}

		/// <summary>
		/// Height and Width both return A, so with the defaults each is 0.265 against a Depth of
		/// 0.055.
		/// </summary>
		public override double Height
		{
			get
			{
				return ShapeDescription.A;
			}
		}

		public override double Width
		{
			get
			{
				return ShapeDescription.A;
			}
		}

		/// <exclude />
		public LorsaRa.Products.ShapeDescription CreateShapeDescription()
		{
			ImageAppearance appearance = new ImageAppearance(new StaticBaseAndDefaultUriContainer<LorsaRa.Products.ShapeDescription>(new Uri("7/1/Brida/Images/Shape.png", UriKind.Relative)));
			// Each call builds a new Shape, so callers never share one default instance.
			return new Shape(appearance)
			{
				A = 0.265,
				B = 0.055,
				C = 0.235,
				D = 0.198,
				E = 0.010,
				N = 8
			};
		}
		public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
		{
			var shapeDescription = ShapeDescription;
			// Returns without change when the shape or any connection object is missing, so
			// earlier port regions stay in place.
			if (shapeDescription == null || this.ConnectionData == null || this.ConnectionData.InputPortData == null || this.ConnectionData.OutputPortData == null)
			{
				return;
			}
			// One Ellipse instance built from D, 0.198 by default, is assigned to both ports, so
			// the input and output regions always match.
			Ellipse region = new Ellipse(shapeDescription.D);
			this.ConnectionData.InputPortData.Region = region;
			this.ConnectionData.OutputPortData.Region = region;
		}

		/// <exclude />
		public class Activator : LorsaRa.Products.HVAC.Components.FlangeConnector.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}

		public class ActivatorForVersion1 : LorsaRa.Products.HVAC.Components.FlangeConnector.Data.ActivatorForVersion1
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}

		/// <exclude />
		public class Shape : LorsaRa.Products.ShapeDescription
		{

			private double _a;

			private double _b;

			private double _c;

			private double _d;

			private double _e;

			private double _n;

			/// <summary>
			/// Built with a deferred Select, so CreateProperty runs again each time the sequence is
			/// enumerated.
			/// </summary>
			private static readonly IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> _availableProperties;

			static Shape()
			{
				_availableProperties = new [] { "A", "B", "C", "D", "E", "N" }.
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
			public double A
			{
				get
				{
					return _a;
				}
				set
				{
					// The change flag passed to SetValue comes from comparing against the stored
					// field; every setter below follows the same pattern.
					SetValue(value != _a, value, ref _a);
				}
			}
			/// <exclude />
			public double B
			{
				get
				{
					return _b;
				}
				set
				{
					SetValue(value != _b, value, ref _b);
				}
			}
			/// <exclude />
			public double C
			{
				get
				{
					return _c;
				}
				set
				{
					SetValue(value != _c, value, ref _c);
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
			public double E
			{
				get
				{
					return _e;
				}
				set
				{
					SetValue(value != _e, value, ref _e);
				}
			}
			/// <exclude />
			public double N
			{
				get
				{
					return _n;
				}
				set
				{
					SetValue(value != _n, value, ref _n);
				}
			}

			/// <exclude />
			public override void Serialize(ISerializationData data)
			{
				// Base data is written first, then the six values under the names the Activator
				// reads back.
				base.Serialize(data);
				data.AddValueType(A, "A");
				data.AddValueType(B, "B");
				data.AddValueType(C, "C");
				data.AddValueType(D, "D");
				data.AddValueType(E, "E");
				data.AddValueType(N, "N");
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
					// Fields are assigned directly, so SetValue is not called while loading; each
					// stored value must unbox as a double, N included, or the cast throws
					// InvalidCastException.
					base.FillProperties(data, item);
					(item as Shape)._a = ((double)data.GetPropertyValue("A"));
					(item as Shape)._b = ((double)data.GetPropertyValue("B"));
					(item as Shape)._c = ((double)data.GetPropertyValue("C"));
					(item as Shape)._d = ((double)data.GetPropertyValue("D"));
					(item as Shape)._e = ((double)data.GetPropertyValue("E"));
					(item as Shape)._n = ((double)data.GetPropertyValue("N"));
				}
			}
		}
	}
}
