using LorsaRa;
using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Modelling;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using AlvoNor.Products.Properties;
using System;
using PropertyMetadata = LorsaRa.Common.Metadata;


namespace AlvoNor.Products.G3.DuoventCompactRV2018.Cooler.Water {
	#region Data

	/// <summary>
	/// Water cooler data with no fixed size of its own; -1 is returned for every dimension.
	/// </summary>
	public class Data : LorsaRa.Products.HVAC.Components.Cooler.Water.Data {
        /// <summary>
        /// The activator class of this type
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Cooler.Water.Data.Activator {
            public override object CreateObject(IDeserializationData data) {
                return new Data();
            }

        }

		/// <summary>
		/// Gets the width of the component.
		/// </summary>
		/// <seealso cref="LorsaRa.Products.HVAC.Components.IProduct"/>
		public override double Width => -1;

		/// <summary>
		/// Gets the height of the component.
		/// </summary>
		/// <seealso cref="LorsaRa.Products.HVAC.Components.IProduct"/>
		public override double Height => -1;

		/// <summary>
		/// Gets the depth of the component.
		/// </summary>
		/// <seealso cref="LorsaRa.Products.HVAC.Components.IProduct"/>
		public override double Depth => -1;

		/// <summary>
		/// Creates the shape description used by shape inference (dirty) engine.
		/// </summary>
		/// <returns>The <see cref="LorsaRa.Products.ShapeDescription"/>.</returns>
		public new LorsaRa.Products.ShapeDescription CreateShapeDescription() => null;
	}

	#endregion

	#region Specification

	/// <summary>
	/// Water cooler for this unit range; the name gets the product-line suffix and no 3D model is
	/// built.
	/// </summary>
	public class Specification : LorsaRa.Products.HVAC.Components.Cooler.Water.Specification {
        /// <summary>
        /// The activator class of this type
        /// </summary>
        public new class Activator : ContextualSpecification.Activator {
            public override object CreateObject(IDeserializationData data) {
                return new Specification();
            }
        }

		#region Overrides

		/// <summary>
		/// Gets the block type name of the specification.
		/// </summary>
		/// <seealso cref="LorsaRa.Products.HVAC.Components.IProduct"/>
		public override string Name => base.Name + " " + Properties.Resources.DuoventCompactRV_SpecificationName2018;

		/// <summary>
		/// Creates the model3 D factory.
		/// </summary>
		/// <returns>LorsaRa.Products.Specifications.IProductAppearanceFactory.</returns>
		protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;
		#endregion
	}

	#endregion
}
