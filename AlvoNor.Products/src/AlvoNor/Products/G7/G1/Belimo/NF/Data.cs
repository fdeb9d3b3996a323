/*
 * Describes an actuator whose dimensions are held by a nested Shape with seven values, A to G.
 * Data gives Height, Width and Depth as A, E and G through an 'as' cast of the base shape
 * description, which throws if that description is of another type. CreateShapeDescription
 * provides default dimensions in metres and an image. The constructor calls UpdatePortRegions,
 * which gives the shaft port a fixed ellipse when the port exists. Shape round-trips its values
 * through Serialize and its Activator under the keys A to G.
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

namespace AlvoNor.Products.G7.G1.Belimo.NF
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
		/// Empty constructor used by the serialization process.
		/// </summary>
		public Data() => UpdatePortRegions();

		/// <summary>
		/// Creates shape for this product
		/// </summary>
		public ShapeDescription CreateShapeDescription()
		{
			var shapeAppearance =
				new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new System.Uri("7/1/Belimo/NF/Images/Shape.png", System.UriKind.Relative)));

			// Width reports E = 0.236 and Depth reports G = 0.098. The NF 3D box takes its width
			// from F = 0.162 instead.
			return new Shape(shapeAppearance)
			{
				A = 0.093 /* 93 mm */,
				B = 0.060 /* 60 mm */ ,
				C = 0.080 /* 80 mm */  ,
				D = 0.032 /* 32 mm */    ,
				E = 0.236 /* 236 mm */    ,
				F = 0.162 /* 162 mm */    ,
				G = 0.098 /* 98 mm */    ,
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
			// The constructor runs this, so the port data may not exist yet; a null port just
			// skips the assignment.
			if (ShaftPortData is null)
				return;

			// The size is a literal, not derived from A to G, so dimension edits never change it;
			// NeedToUpdatePortRegions returns false accordingly.
			ShaftPortData.Region = new Ellipse(0.0127, GeometryWithBorderModes.FilledAndBordered);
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
		/// <summary>
		/// 
		/// </summary>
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
			/// The list is built lazily by Select, so each enumeration of AvailableProperties calls
			/// CreateProperty&lt;Shape&gt; again for the seven names.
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
				// The changed flag is plain double inequality, so assigning the same value reports
				// no change, while NaN always reports one.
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
				// The base serializes first, mirroring FillProperties, which loads base state
				// before A to G.
				base.Serialize(data);

				// These keys must stay identical to those passed to GetPropertyValue in the
				// Activator.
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
				/// Creates a Shape with no appearances; its dimensions stay zero until
				/// FillProperties assigns them.
				/// </summary>
				public override object CreateObject(IDeserializationData data) => new Shape();

				public override void FillProperties(IDeserializationData data, object item)
				{
					// Values go straight into the fields, so no SetValue runs during loading. Each
					// value is unboxed as double and throws if it is null or of another type, or
					// if item is not a Shape.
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
