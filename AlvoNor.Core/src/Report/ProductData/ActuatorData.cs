/*
 * Supplies report data for an actuator product on top of BaseItem. It hides drawings, uses the
 * product's current name as its text, and lists six actuator values as report properties.
 */
using System.Collections.Generic;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Electrical.Components;
using LorsaRa.Products;
using AlvoNor.Core.Project;
using LorsaRa.Products.Electrical.Components.Actuator;

namespace AlvoNor.Core.Report.ProductData;

public class ActuatorData : BaseItem
{
    public ActuatorData(Product actuator, UnitData unitData, bool isComponent)
        : base(actuator, unitData, isComponent)
    {
    }

    public override bool ShowDrawings => false;

    protected override string GetProductText()
    {
        // Falls back to an empty string when the product or its name is null.
        return Value?.Name?.Current ?? string.Empty;
    }

    /// <summary>
    /// Each entry is a sub-property reached through ValueProperty, so its value is read from the
    /// wrapped product. Entries are added in this order: type, torque, rated voltage, return
    /// spring, control mode, maximum valve area.
    /// </summary>
    protected override void CreateReportProperties(List<IProperty> reportProperties)
    {
        reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(ValueProperty, Product.TypeProperty));
        reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(ValueProperty, LorsaRa.Products.Helper.TorqueProperty.Property));
        reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(ValueProperty, LorsaRa.Products.Helper.RatedVoltageProperty.Property));
        reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(ValueProperty, Specification.HasReturnSpringProperty.Property));
        reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(ValueProperty, Specification.ControlModeProperty.Property));
        reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(ValueProperty, Specification.MaxValveAreaProperty.Property));
    }
}
