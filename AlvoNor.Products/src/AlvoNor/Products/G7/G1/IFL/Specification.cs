/*
 * Ties IFL data to the IFL 3D factory and refreshes the price-list key from the type each time the
 * specification is set to its owner.
 */
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.Filter;
using FilterSpecification = LorsaRa.Products.HVAC.Components.Filter.Specification;

namespace AlvoNor.Products.G7.G1.IFL;

public class Specification : FilterSpecification, ISpecification
{
    public new Data Data { get { return base.Data as Data; } set { base.Data = value; } }

    public void UpdateTypeAndPriceListKey() => Helper.SetPriceListKeyFromType(this);

    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
        return new Model3DFactory(this);
    }

    protected override bool SetToOwner(bool updateAppearances)
    {
        // Runs before the base call so the key is already current when the owner receives the
        // specification.
        UpdateTypeAndPriceListKey();
        return base.SetToOwner(updateAppearances);
    }
}
