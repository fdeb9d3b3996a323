using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.Belimo.SM;

/// <summary>
/// Represents a specification for Belimo.
/// </summary>
public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification, Products.G7.G1.Belimo.SM.ISpecification
{
    /// <inheritdoc/>
    public Data Data 
    { 
        // The cast gives null when the stored data is not this product's Data type.
        get => base.Data as Data; 
        set => base.Data = value; 
    }

    /// <inheritdoc/>
    public void UpdateTypeAndPriceListKey()
    {
        // The price-list key is derived from the product type and must be refreshed before
        // anything reads it.
        Helper.SetPriceListKeyFromType(this);
    }

    /// <inheritdoc/>
    protected override bool SetToOwner(bool updateAppearances)
    {
        // The key is refreshed before the base attaches the item to its owner, so the owner never
        // sees a stale key.
        UpdateTypeAndPriceListKey();
        return base.SetToOwner(updateAppearances);
    }

    /// <inheritdoc/>
    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
        // Each call builds a new factory bound to this specification.
        return new Model3DFactory(this);
    }

    /// <summary>
    /// This class is responsible for creating a new instance of a Specification object.
    /// </summary>
    public class Activator : ContextualSpecification.Activator
    {
        /// <inheritdoc />
        public override object CreateObject(IDeserializationData data)
        {
            return new Specification();
        }
    }
}
