/*
 * Binds the connector's Data to a flange specification. Data is read and written through the base
 * as that type, and the 3D appearance comes from the Model3DFactory of the same namespace. The
 * activator creates a blank instance during deserialization.
 */
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Products.HVAC.Components.Flange;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products.G7.G1.IFS;

/// <summary>
/// Представляет параметры конкретной компенсационной вставки.
/// </summary>
public class Specification : LorsaRa.Products.HVAC.Components.Flange.Specification
{
    /// <inheritdoc/>
    public new Data Data
    {
        // Yields null if the base holds data of another type.
        get => base.Data as Data;
        set => base.Data = value;
    }

    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
        return new Model3DFactory(this);
    }

    /// <summary>
    /// Реализация <see cref="ContextualSpecification.Activator"/>
    /// для типа <see cref="Specification"/>.
    /// </summary>
    new public class Activator : ContextualSpecification.Activator
    {
        /// <inheritdoc />
        public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
        {
            return new Specification();
        }
    }
}
