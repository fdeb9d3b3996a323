/*
 * Describes an actuator whose dimensions live in a nested Shape with fields A to G. Data maps
 * Height, Width and Depth to A, E and G by casting the base shape description with 'as', so they
 * throw when that description is another type. CreateShapeDescription supplies default dimensions
 * and an image, and the LM Model3DFactory builds its 3D model from them. No constructor is
 * declared, so the shaft port region is set only when UpdatePortRegions is called. Shape saves A
 * to G by key in Serialize, and its Activator restores them from the same keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;

namespace AlvoNor.Products.G7.G1.Belimo.LM
{
	/// <summary>
	/// 
	/// </summary>
	public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
	{
		#region Properties

		/// <summary>
		/// 
		/// </summary>
		public new Shape ShapeDescription => base.ShapeDescription as Shape;

		/// <summary>
		/// 
		/// </summary>
		public override double Depth => ShapeDescription.G;

		/// <summary>
		/// 
		/// </summary>
		public override double Height => ShapeDescription.A;

		/// <summary>
		/// 
		/// </summary>
		public override double Width => ShapeDescription.E;

		#endregion

		#region Methods

		/// <summary>
		/// Creates shape for this product
		/// </summary>
		public ShapeDescription CreateShapeDescription()
		{
			var shapeAppearance =
				new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new System.Uri("7/1/Belimo/LM/Images/Shape.png", System.UriKind.Relative)));

			// The 3D model uses E as the body width (0.158) and splits B into 0.0183 for the body
			// and 0.0427 for the arm. It sizes and places the shaft from D (0.022).
			return new Shape(shapeAppearance)
			{
				A = .047,
				B = .061,
				C = .066,
				D = .022,
				E = .158,
				F = .094,
				G = .041
			};
		}

		/// <summary>
		/// Indicates wheter to update prot regions
		/// </summary>
		/// <param name="propertyName">The name of the updated properti</param>
		/// <returns></returns>
		protected override bool NeedToUpdatePortRegions(string propertyName) => false;

		/// <summary>
		/// Update port regions for actuator
		/// </summary>
		public override void UpdatePortRegions()
		{
			if (ShaftPortData is null)
				return;

			// The literal .022 matches the default D but is not read from it, so editing D leaves
			// the port region unchanged.
			ShaftPortData.Region = new Ellipse(.022, GeometryWithBorderModes.FilledAndBordered);
		}
		#endregion

		#region Activator

		/// <summary>
		/// 
		/// </summary>
		public new class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
		{
			public override object CreateObject(IDeserializationData data) => new Data();
		}

		#endregion

		public new class Shape : LorsaRa.Products.ShapeDescription
		{
			#region Properties
			private double _a;
			private double _b;
			private double _c;
			private double _d;
			private double _e;
			private double _f;
			private double _g;
			/// <summary>
			/// The query is deferred, so CreateProperty&lt;Shape&gt; is called for the seven names
			/// on each enumeration of AvailableProperties.
			/// </summary>
			private static readonly IEnumerable<IProperty> _availableProperties =
				new[] { "A", "B", "C", "D", "E", "F", "G" }
					.Select(name => CreateProperty<Shape>(name));

			/// <summary>
			/// 
			/// </summary>
			public Shape(params ImageAppearance[] shapesAppearances) : base(shapesAppearances)
			{
			}

			/// <inheritdoc/>
			public override IEnumerable<IProperty> AvailableProperties => _availableProperties;
			public double A
			{
				get => _a;
				// SetValue receives the name, a changed flag from plain double inequality, the
				// value, and a reference to the field it may update.
				set => SetValue(nameof(A), value != _a, value, ref _a);
			}

			public double B
			{
				get => _b;
				set => SetValue(nameof(B), value != _b, value, ref _b);
			}

			public double C
			{
				get => _c;
				set => SetValue(nameof(C), value != _c, value, ref _c);
			}

			public double D
			{
				get => _d;
				set => SetValue(nameof(D), value != _d, value, ref _d);
			}

			public double E
			{
				get => _e;
				set => SetValue(nameof(E), value != _e, value, ref _e);
			}

			public double F
			{
				get => _f;
				set => SetValue(nameof(F), value != _f, value, ref _f);
			}

			public double G
			{
				get => _g;
				set => SetValue(nameof(G), value != _g, value, ref _g);
			}
			#endregion

			#region Methods
			public override void Serialize(ISerializationData data)
			{
				// Base state goes first, matching FillProperties, which calls the base before
				// reading A to G.
				base.Serialize(data);

				data.AddValueType(_a, "A");
				data.AddValueType(_b, "B");
				data.AddValueType(_c, "C");
				data.AddValueType(_d, "D");
				data.AddValueType(_e, "E");
				data.AddValueType(_f, "F");
				data.AddValueType(_g, "G");
			}

			#endregion

			#region Activator

			/// <summary>
			/// 
			/// </summary>
			public new class Activator : LorsaRa.Products.ShapeDescription.Activator
			{
				/// <summary>
				/// Starts with an empty appearance list and zeroed dimensions; FillProperties
				/// supplies the values.
				/// </summary>
				public override object CreateObject(IDeserializationData data) => new Shape();

				public override void FillProperties(IDeserializationData data, object item)
				{
					// The dimensions bypass the setters, so no SetValue call happens while
					// loading. A stored value that is not a boxed double makes the cast throw.
					base.FillProperties(data, item);

					(item as Shape)._a = (double)data.GetPropertyValue("A");
					(item as Shape)._b = (double)data.GetPropertyValue("B");
					(item as Shape)._c = (double)data.GetPropertyValue("C");
					(item as Shape)._d = (double)data.GetPropertyValue("D");
					(item as Shape)._e = (double)data.GetPropertyValue("E");
					(item as Shape)._f = (double)data.GetPropertyValue("F");
					(item as Shape)._g = (double)data.GetPropertyValue("G");
				}
			}
			#endregion
		}
	}
}
