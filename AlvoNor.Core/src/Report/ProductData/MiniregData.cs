/*
 * Turns each component in the product's Value.Content into one read-only report row, skipping
 * electric heaters and components with no name. Each label combines the component name with its
 * position. Water mixing valves are marked as not part of delivery, and the control unit row gets
 * a Minireg format string.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Data;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using AlvoNor.Core.Project;
using AlvoNor.Core.Properties;
using AlvoNor.Products;
using AlvoNor.Products.G9.MINIREG;
using AlvoNor.Products.G9.MINIREG.ControlUnit;
using System.Collections.Generic;

namespace AlvoNor.Core.Report.ProductData
{
    public class MiniregData : BaseItem
    {
        public MiniregData(LorsaRa.Products.Product minireg, UnitData unitData, bool isComponent) : base(minireg, unitData, isComponent)
        {
            ContainsCables = true;
        }

        protected override string GetProductText()
        {
            return Resources.MAR_ControlUnit;
        }
        protected override void CreateReportProperties(List<IProperty> reportProperties)
        {
            // The loop index is passed to each property, so it keeps the component's position in
            // Value.Content even when earlier items are skipped.
            for (int index = 0; index < Value.Content.Count; index++)
            {
                var item = Value.Content[index].Item;
                if (item.Specification is global::AlvoNor.Products.G9.MINIREG.ElectricHeater.Specification) continue;


                var itemName = item.Name?.Current ?? item.Specification?.Name;
                var itemPosition = item.Position();
                // A name "Pump" with position "P1" becomes "Pump - P1"; a null name with that
                // position gives " - P1", which is not empty and is kept.
                if (itemPosition != null) itemName = $"{itemName} - {itemPosition.Current}";
                if (string.IsNullOrEmpty(itemName)) continue;

                string formatString = null;
                var modifiedName = itemName;
                // Only the displayed name gets the suffix; the property itself is still created
                // from the unmodified itemName.
                if (item.Specification is LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification)
                {
                    modifiedName = $"{modifiedName} {Resources.NotPartOfDelivery}";
                }
                else if (item.Specification is global::AlvoNor.Products.G9.MINIREG.ControlUnit.Specification)
                {
                    formatString = "Minireg {0}";
                }
                var property = new RegulationComponentProperty(itemName, index, formatString);
                LorsaRa.Common.Metadata.IsReadOnly[property.Metadata] = true;
                LorsaRa.Common.Metadata.Name[property.Metadata] = modifiedName;

                reportProperties.Add(property);
            }
        }
    }
}
