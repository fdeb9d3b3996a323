using System;
using System.Runtime.CompilerServices;
using LorsaRa.Common.Collections;
using LorsaRa.Common.XML;
using LorsaRa.Products.Specifications;
using ThermalSensor = LorsaRa.Products.HVAC.Components.Sensor.Thermal;
using LorsaRa.Products.HVAC.Components.Sensor.Thermal;

namespace AlvoNor.Products.G9.DIGIREG.LCDPanel
{
	/// <summary>
	/// Declaration of a Specification.
	/// </summary>
	public class Specification : ThermalSensor.Specification, ISpecification
	{
		#region Properties

		public override string Name
		{
			get { return "LCD Panel"; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Derives the price list key from the current type; call it again whenever the type
		/// changes.
		/// </summary>
		public void UpdateTypeAndPriceListKey()
		{
			Helper.SetPriceListKeyFromType(this);
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Creates a schema symbol factory.
		/// </summary>
		/// <returns>The schema symbol factory.</returns>
		protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
		{
			// Supplies the labelled symbol instead of the plain thermal sensor symbol.
			return new SchemaSymbolFactory(this);
		}

		/// <summary>
		/// Sets all dependent elements to this instance, e.g. into the owner.
		/// </summary>
		/// <param name="updateAppearances">Whether updates of appearances should also be performed.</param>
		/// <returns>True when updating was successful, false otherwise.</returns>
		protected override bool SetToOwner(bool updateAppearances)
		{
			// The price list key is refreshed before the base writes into the owner, so the owner
			// never receives a stale key.
			UpdateTypeAndPriceListKey();
			return base.SetToOwner(updateAppearances);
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Class that handles saving and loading of the data.
		/// </summary>
		public new class Activator : ContextualSpecification.Activator
		{
			#region Methods

			/// <summary>
			/// Creates an object with the provided name.
			/// </summary>
			/// <param name="data">Provide additional data, if necessary.</param>
			/// <returns>The created object.</returns>
			public override object CreateObject(IDeserializationData data)
			{
				// Data is filled later by the base activator; the constructor sets nothing.
				return new Specification();
			}
			#endregion
		}

		#endregion
	}
}
