/*
 * Defines the EHR280 recuperator as a Data and Specification pair, each created during
 * deserialization by its nested Activator. The data reports -1 for all three dimensions and fixes
 * the recuperator type as counter-flow. It gives no shape description, and the specification
 * creates no 3D appearance factory.
 */
namespace AlvoNor.Products.G3.EHR280.Recuperator;

using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.HVAC.Components.Recuperator;

/// <summary>
/// The specification for the EHR280's recuperator.
/// </summary>
/// <remarks>
/// <para>History</para>
/// <list type="table">
/// <listheader>
/// <term>Version</term>
/// <description>Description</description>
/// </listheader>
/// <item>
/// <term>2.0.0.0</term>
/// <description> Initial implementation. </description>
/// </item>
/// </list>
/// </remarks>
public class Data : LorsaRa.Products.HVAC.Components.Recuperator.Data
{
    [Activator]
    public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Data.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Data();
        }
    }

    public override double Depth => -1;

    public override double Height => -1;

    public override double Width => -1;

    /// <summary>
    /// The type is fixed here, so a counter-flow recuperator is reported whatever else the data
    /// holds.
    /// </summary>
    public override Type Type => Type.CounterFlow;

    /// <summary>
    /// Returns null; no shape is described for the recuperator.
    /// </summary>
    public ShapeDescription CreateShapeDescription()
    {
        return null;
    }
}

public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification
{
    [Activator]
    public new class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Specification();
        }
    }

    /// <summary>
    /// No 3D appearance factory is supplied for this component.
    /// </summary>
    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
        return null;
    }
}
