using System;
using System.Collections.Generic;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G9.DIGIREG.ControlUnit
{
	/// <summary>
	/// Declaration of a Specification.
	/// </summary>
	public class Specification : LorsaRa.Products.Specifications.Specification, ISpecification
	{
		#region Properties

		public override string Name
		{
			// The name is a localized resource string.
			get { return AlvoNor.Products.Properties.Resources.ControlUnit_Name; }
		}

		#endregion

		#region Methods

		public void UpdateTypeAndPriceListKey()
		{
			// Derives the price list key from the current type.
			Helper.SetPriceListKeyFromType(this);
		}

		#endregion

		#region Protected methods

		protected override IEnumerable<IProductAppearanceFactory> AppearanceFactories
		{
			get
			{
				// The control unit contributes no appearances.
				yield break;
			}
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Class that handles saving and loading of the data.
		/// </summary>
		public new class Activator : LorsaRa.Products.Specifications.Specification.Activator
		{
			#region Methods

			/// <summary>
			/// Creates an object with the provided name.
			/// </summary>
			/// <param name="data">Provide additional data, if necessary.</param>
			/// <returns>The created object.</returns>
			public override object CreateObject(IDeserializationData data)
			{
				// Used only for deserialization.
				return new Specification();
			}

			#endregion
		}

		#endregion
	}
}
