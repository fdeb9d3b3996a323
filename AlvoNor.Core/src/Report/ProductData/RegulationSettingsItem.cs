/*
 * Report item for a regulator product that never carries cables. Its report rows are built from
 * the settings properties listed by the product's specification, one sub-property of the item's
 * value per setting.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;
using AlvoNor.Core.Project;
using AlvoNor.Core.Properties;

namespace AlvoNor.Core.Report.ProductData;

public class RegulationSettingsItem : BaseItem
{
    public RegulationSettingsItem(Product regulator, UnitData unitData, bool isComponent) : base(regulator, unitData, isComponent)
    {
        ContainsCables = false;
    }
    
    protected override void CreateReportProperties(List<IProperty> reportProperties)
    {
        // Rows follow the order of SettingsProperties, and the specification must be of type
        // Specification for this cast to succeed.
        foreach (var property in (Value.Specification as Specification).SettingsProperties)
        {
            reportProperties.Add(LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(ValueProperty, property));
        }
    }

    protected override string GetProductText()
    {
        return Resources.RegulationSettingsItemText;
    }
}
