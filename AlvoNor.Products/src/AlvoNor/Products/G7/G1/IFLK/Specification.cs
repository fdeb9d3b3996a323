/*
 * Ties IFLK data to the IFLK 3D factory and refreshes the price-list key from the type whenever
 * the specification is set to its owner. It also supplies an activator that creates an empty
 * specification when loading.
 */
using LorsaRa.Common.XML;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.Filter;
using FilterSpecification = LorsaRa.Products.HVAC.Components.Filter.Specification;

namespace AlvoNor.Products.G7.G1.IFLK;

public class Specification : FilterSpecification, ISpecification
{
    /// <summary>
    /// Reads null when the base data is not IFLK Data.
    /// </summary>
    public new Data Data { get { return base.Data as Data; } set { base.Data = value; } }

    public void UpdateTypeAndPriceListKey() => Helper.SetPriceListKeyFromType(this);

    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
        return new Model3DFactory(this);
    }

    protected override bool SetToOwner(bool updateAppearances)
    {
        // The key is refreshed before the base call so the owner sees it current.
        UpdateTypeAndPriceListKey();
        return base.SetToOwner(updateAppearances);
    }

    public class Activator : FilterSpecification.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Specification();
        }
    }
}
