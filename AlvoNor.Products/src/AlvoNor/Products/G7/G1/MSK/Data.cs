/*
 * Describes a damper whose geometry comes from a nested Shape holding three lengths: D1, L1 and
 * L2. The outer Data reads that shape to derive its Depth, Height and Width and its two air port
 * regions. Shape writes its values in Serialize and restores them in its Activator's
 * FillProperties, so both sides must keep using the same property names.
 */
using System;
using LorsaRa;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.HVAC;
using Specification = LorsaRa.Products.HVAC.Components.Damper.Specification;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Products.G7.G1.MSK
{
	public class Data : LorsaRa.Products.HVAC.Components.Damper.Data
	{
		#region Properties

		/// <summary>
		/// Shape description of the damper.
		/// </summary>
		public new Shape ShapeDescription
		{
			get
			{
				return (base.ShapeDescription as Shape);
			}

			set
			{
				base.ShapeDescription = value;
			}
		}

		/// <summary>
		/// With the defaults from CreateShapeDescription this gives 0.12 + 0.04 * 2 = 0.20. These
		/// three overrides read through the typed ShapeDescription, so they need it to hold a
		/// Shape.
		/// </summary>
		public override double Depth => ShapeDescription.L1 + ShapeDescription.L2 * 2;

		/// <summary>
		/// Height is D1 plus a fixed 0.05, so the defaults give 0.13, while Width is D1 alone,
		/// 0.08.
		/// </summary>
		public override double Height => ShapeDescription.D1 + 0.05;

		public override double Width => ShapeDescription.D1;

		#endregion
		#region Methods

		/// <summary>
		/// Builds a new Shape with default lengths; nothing here assigns it to ShapeDescription, so
		/// the caller must do that.
		/// </summary>
		public ShapeDescription CreateShapeDescription()
		{
			var appearance = new ImageAppearance(new StaticBaseAndDefaultUriContainer<ShapeDescription>(new Uri("7/1/MSK/Images/Shape.png", UriKind.Relative)));

			return new Shape(appearance)
			{
				D1 = 0.08,
				L1 = 0.12,
				L2 = 0.04
			};
		}

		public override void UpdatePortRegions(LorsaRa.Products.HVAC.Components.Specification specification)
		{
			var shape = this.ShapeDescription;
			// When the shape or either air port is missing, the existing regions are left as they
			// are instead of throwing.
			if (shape == null
				|| this.Air == null
				|| this.Air.InputPortData == null
				|| this.Air.OutputPortData == null)
			{
				return;
			}

			// Input and output both get an Ellipse built from D1, so each call rebuilds the port
			// regions from the current D1.
			this.Air.InputPortData.Region = new Ellipse(shape.D1);
			this.Air.OutputPortData.Region = new Ellipse(shape.D1);
		}

		#endregion
		#region Activator Class

		public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
		}

		#endregion

		#region Nested Classes

		public class Shape : ShapeDescription
		{
			#region Fields

			private double _d1;
			private double _l1;
			private double _l2;

			#endregion
			#region Constructors

			public Shape(params ImageAppearance[] shapesAppearances)
				: base(shapesAppearances)
			{
			}

			#endregion
			#region Properties

			public override IEnumerable<IProperty> AvailableProperties => _availableProperties;

			/// <summary>
			/// Dimension of the material's body.
			/// </summary>
			public double D1
			{
				get
				{
					return _d1;
				}
				set
				{
					this.SetValue(nameof(D1), value != _d1, value, ref _d1);
				}
			}

			/// <summary>
			/// Dimension of the material's body.
			/// </summary>
			public double L1
			{
				get
				{
					return _l1;
				}
				set
				{
					this.SetValue(nameof(L1), value != _l1, value, ref _l1);
				}
			}

			/// <summary>
			/// Dimension of the material's body.
			/// </summary>
			public double L2
			{
				get
				{
					return _l2;
				}
				set
				{
					this.SetValue(nameof(L2), value != _l2, value, ref _l2);
				}
			}

			#endregion
			#region Methods

			/// <summary>
			/// Base data is written first, then the three lengths under the names that
			/// FillProperties reads back.
			/// </summary>
			public override void Serialize(ISerializationData data)
			{
				base.Serialize(data);

				data.AddValueType(_d1, nameof(D1));
				data.AddValueType(_l1, nameof(L1));
				data.AddValueType(_l2, nameof(L2));
			}

			#endregion
			#region Activator Class

			public new class Activator : LorsaRa.Products.ShapeDescription.Activator
			{
				#region Methods

				public override object CreateObject(IDeserializationData data)
				{
					return new Shape();
				}

				public override void FillProperties(IDeserializationData data, object item)
				{
					// After the base properties are filled, each length is cast straight to
					// double, so a stored value of another type fails the cast. Assigning through
					// the setters routes each value through SetValue.
					base.FillProperties(data, item);

					(item as Shape).D1 = (double)data.GetPropertyValue(nameof(Shape.D1));
					(item as Shape).L1 = (double)data.GetPropertyValue(nameof(Shape.L1));
					(item as Shape).L2 = (double)data.GetPropertyValue(nameof(Shape.L2));
				}

				#endregion
			}

			#endregion
			#region Fields

			private static readonly IEnumerable<IProperty> _availableProperties;

			#endregion
			#region Constructors

			static Shape()
			{
				// The query is not materialized, so CreateProperty<Shape> runs once per name each
				// time AvailableProperties is enumerated.
				_availableProperties =
				(
					from name in (new[] { nameof(Shape.D1), nameof(Shape.L1), nameof(Shape.L2) })
					select LorsaRa.Products.ShapeDescription.CreateProperty<Shape>(name)
				);
			}

			#endregion
		}

		#endregion
	}
}
