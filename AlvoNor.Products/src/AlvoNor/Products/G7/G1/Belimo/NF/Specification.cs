using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.Belimo.NF
{
	/// <summary>
	/// Implementation of <see cref="ISpecification"/> for actuator.
	/// </summary>
	public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification, ISpecification
	{
		#region Properties

		/// <summary>
		/// Gets or sets the product data.
		/// </summary>
		public new Data Data
		{
			// This returns null if the base holds data of another type.
			get => base.Data as Data;
			set => base.Data = value;
		}
		#endregion

		#region Methods

		/// <summary>
		/// The method is used to update PriceListKey and Type
		/// </summary>
		public void UpdateTypeAndPriceListKey() => Helper.SetPriceListKeyFromType(this);

		/// <inheritdoc/>
		protected override bool SetToOwner(bool updateAppearances)
		{
			// The type and price-list key are updated before the base runs, so the owner receives
			// the current values.
			UpdateTypeAndPriceListKey();
			return base.SetToOwner(updateAppearances);
		}

		/// <summary>
		/// Each call creates a new factory bound to this specification.
		/// </summary>
		protected override IProductAppearanceFactory CreateModel3DFactory() => new Model3DFactory(this);

		#endregion

		#region Activator

		/// <summary>
		/// 
		/// </summary>
		public new class Activator : ContextualSpecification.Activator
		{
			public override object CreateObject(IDeserializationData data) => new Specification();
		}

		#endregion
	}
}
