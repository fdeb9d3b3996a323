/*
 * Filter specification that keeps the owner's price list key current. Before the base SetToOwner
 * runs, it either clears the key or sets one built from the unit type and the filtration class. It
 * supplies no 3D appearance factory.
 */
namespace AlvoNor.Products.G3.DuoventCompactRV2018.Filter;

public class Specification : LorsaRa.Products.HVAC.Components.Filter.Specification, ISpecification
{
    #region Methods

    #region ISpecification

    public void UpdateTypeAndPriceListKey()
	{
		// When ClearPriceListKey is true for the owner, the key is set to null and no key is
		// built.
		if (Helper.ClearPriceListKey(Owner))
		{
			Helper.SetPriceListKey(Owner, null);
			return;
		}

		// The key is "FILTR DuoventCompact ", then the owner's unit type, a space and the
		// filtration class.
		string key = "FILTR DuoventCompact " + Helper.UnitType(Owner) + " " + FiltrationClass;
		Helper.SetPriceListKey(Owner, key);
	}

	#endregion

	protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
	{
		return null;
	}

	protected override bool SetToOwner(bool updateAppearances)
	{
		// Runs before base.SetToOwner, so the key is already updated when the base logic runs.
		UpdateTypeAndPriceListKey();
		return base.SetToOwner(updateAppearances);
	}

	#region Classes

	public new class Activator : LorsaRa.Products.HVAC.Components.Filter.Specification.Activator
	{
		public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
		{
			return new Specification();
		}
	}

	#endregion

	#endregion
}
