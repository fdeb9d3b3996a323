/*
 * Defines the EHR280 fan as a Data and Specification pair, each created during deserialization by
 * its nested Activator. The data reports -1 for every dimension and gives no shape description.
 * The specification removes the product-regulator setting from the settings it inherits and
 * accepts as regulators only the DIGIREG and MINIREG fan specifications. It supplies no 3D
 * appearance factory.
 */
namespace AlvoNor.Products.G3.EHR280.Fan;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.XML;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using System.Collections.Generic;
using System.Linq;
using global::AlvoNor.Products.G9.DIGIREG;
using global::AlvoNor.Products.G9.MINIREG;

/// <summary>
/// The specification for the EHR280's fan.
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
public class Data : LorsaRa.Products.HVAC.Components.Fan.Data
{
    [Activator]
    public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Data.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Data();
        }
    }

    public override double Width => -1;

    public override double Height => -1;

    public override double Depth => -1;

    /// <summary>
    /// Returns null, so a caller gets no shape for this fan.
    /// </summary>
    public ShapeDescription CreateShapeDescription()
    {
        return null;
    }
}

public class Specification : LorsaRa.Products.HVAC.Components.Fan.Specification
{
    [Activator]
    public new class Activator : LorsaRa.Products.HVAC.Components.Fan.Specification.Activator
    {
        public override object CreateObject(IDeserializationData data)
        {
            return new Specification();
        }
    }

    /// <summary>
    /// Except drops ProductRegulatorProperty and any duplicates, leaving the other base settings in
    /// their original order.
    /// </summary>
    public override IEnumerable<IProperty> SettingsProperties
        => base.SettingsProperties.Except(ProductRegulatorProperty);

    /// <summary>
    /// A plain type test: any other specification, and null, gives false.
    /// </summary>
    public override bool IsValidRegulator(ISpecificationBase specification)
    {
        return specification is global::AlvoNor.Products.G9.DIGIREG.Fan.Specification || specification is global::AlvoNor.Products.G9.MINIREG.Fan.Specification;
    }


    /// <summary>
    /// No 3D appearance factory is created for the fan.
    /// </summary>
    protected override IProductAppearanceFactory CreateModel3DFactory()
    {
        return null;
    }
}
