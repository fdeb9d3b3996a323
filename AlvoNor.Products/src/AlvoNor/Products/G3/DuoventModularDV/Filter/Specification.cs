/*
 * A filter specification that refreshes its owner's price list key each time it is set to the
 * owner, and creates no 3D model factory.
 */
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Filter;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G3.DuoventModularDV.Filter
{
	public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification, ISpecification
	{
		public void UpdateTypeAndPriceListKey()
		{
			// When the helper reports the key should be cleared, a null key is set instead of a
			// built one.
			if (Helper.ClearPriceListKey(Owner))
			{
				Helper.SetPriceListKey(Owner, null);
			}
			else
			{
				// The key is the fixed prefix, then the owner's unit type, then the filtration
				// class, each separated by one space.
				string key = "FILTR DuoventCompact " + Helper.UnitType(Owner) + " " + FiltrationClass;
				Helper.SetPriceListKey(Owner, key);
			}
		}

		protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return null;
		}

		protected override bool SetToOwner(bool updateAppearances)
		{
			// The key is updated before the base call runs.
			UpdateTypeAndPriceListKey();

			return base.SetToOwner(updateAppearances);
		}

		public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}
	}
}
