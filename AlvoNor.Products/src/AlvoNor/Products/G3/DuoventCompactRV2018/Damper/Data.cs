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


namespace AlvoNor.Products.G3.DuoventCompactRV2018.Damper {
	#region Data

	/// <summary>
	/// Damper data with no fixed size of its own; -1 is returned for every dimension.
	/// </summary>
	public class Data : LorsaRa.Products.HVAC.Components.Damper.Data {
        /// <summary>
        /// The activator class of this type
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Data.Activator {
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

	}

	#endregion

	#region Specification

	/// <summary>
	/// Damper for this unit range; no 3D model is built.
	/// </summary>
	public class Specification : LorsaRa.Products.HVAC.Components.Damper.Specification {
        /// <summary>
        /// The activator class of this type
        /// </summary>
        public new class Activator : LorsaRa.Products.HVAC.Components.Damper.Specification.Activator {
            public override object CreateObject(IDeserializationData data) {
                return new Specification();
            }
        }

		#region Overrides

		/// <summary>
		/// Determines whether the configuration is valid actuator.
		/// </summary>
		/// <returns><c>true</c> if is valid actuator ; otherwise, <c>false</c>.</returns>
		public override bool IsValidActuator(LorsaRa.Products.Electrical.Components.Actuator.Specification actuator) => true;

		/// <summary>
		/// Creates the model3 D factory.
		/// </summary>
		/// <returns>LorsaRa.Products.Specifications.IProductAppearanceFactory.</returns>
		protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() => null;
		#endregion
	}

	#endregion
}
