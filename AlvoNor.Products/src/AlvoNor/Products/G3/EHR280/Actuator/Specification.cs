/*
 * Defines the EHR280 actuator as a Data and Specification pair built on the shared actuator base
 * types. Deserialization creates each class through its nested Activator, and the Specification
 * exposes its data typed as this file's Data. The data reports -1 for all three dimensions and
 * never updates port regions, and the specification supplies no 3D appearance factory.
 */
namespace AlvoNor.Products.G3.EHR280.Actuator;

using LorsaRa.Common;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.Electrical.Components;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;

/// <summary>
/// The specification for the EHR280 actuator.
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
public class Data : LorsaRa.Products.Electrical.Components.Actuator.Data
{
    /// <summary>
    /// The `new` modifier hides the base activator, so deserialization through this
    /// attribute-marked class creates an empty Data of this file's type.
    /// </summary>
    [Activator]
    public new class Activator : LorsaRa.Products.Electrical.Components.Actuator.Data.Activator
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
    /// Returning false for every property name means no property change triggers UpdatePortRegions,
    /// which is empty anyway.
    /// </summary>
    protected override bool NeedToUpdatePortRegions(string propertyName)
    {
        return false;
    }

    public override void UpdatePortRegions()
    {
    }
}

public class Specification : LorsaRa.Products.Electrical.Components.Actuator.Specification
{
    [Activator]
    public new class Activator : ContextualSpecification.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Specification();
        }
    }

    /// <summary>
    /// The `as` cast gives null when the base holds data of another type.
    /// </summary>
    public new Data Data
    {
        get => base.Data as Data;
        set => base.Data = value;
    }

    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
        return null;
    }
}
