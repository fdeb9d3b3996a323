/*
 * Collects four read-only report values for a regulator product. The constructor reads them from
 * the product's specification data when it is the MINIREG Specification, and the string properties
 * hold them. CreateReportProperties registers the matching static property definitions, so the
 * report shows the values under resource-based names. The values are only filled in the
 * constructor.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Specifications;
using LorsaRa.Products;
using AlvoNor.Core.Project;
using AlvoNor.Core.Properties;
using AlvoNor.Products;
using AlvoNor.Products.G9.MINIREG;
using System.Collections.Generic;
using System.Linq;

namespace AlvoNor.Core.Report.ProductData
{
    public class MiniRegRegulationBasicProperties : BaseItem
    {
        /// <summary>
        /// Each definition binds by name to a string property below, is read-only and untranslated,
        /// and takes its display name from the named resource.
        /// </summary>
        public static IProperty MainBreakerProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<MiniRegRegulationBasicProperties>(nameof(MainBreaker), isReadOnly: true, neverTranslate: true, name: new ResourceValue<string>(nameof(Resources.Digireg_MainBreakerType)));


        public static IProperty MainCurrentProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<MiniRegRegulationBasicProperties>(nameof(MainCurrent), isReadOnly: true, neverTranslate: true, name: new ResourceValue<string>(nameof(Resources.MiniRegMainCurrent_Report)));


        public static IProperty MainCableProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<MiniRegRegulationBasicProperties>(nameof(MainCable), isReadOnly: true, neverTranslate: true, name: new ResourceValue<string>(nameof(Resources.MainCable)));


        public static IProperty LCDDisplayCableProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<MiniRegRegulationBasicProperties>(nameof(LCDDisplayCable), isReadOnly: true, neverTranslate: true, name: new ResourceValue<string>(nameof(Resources.MiniRegLCDDisplayCable)));

        public MiniRegRegulationBasicProperties(Product regulator, UnitData unitData, bool isComponent) : base(regulator, unitData, isComponent)
        {

            // The as cast gives null for any other specification type, and the null-conditional
            // chain then leaves the three control-unit values null.
            var minireg = regulator.Specification as Specification;
            var controlUnit = minireg?.Data?.ControlUnit;
            if (controlUnit != null)
            {
                MainBreaker = controlUnit.GetDynamicPropertyValue(AlvoNor.Products.Helper.MainBreakerTypeProperty);
                // A unit suffix is appended, so a dynamic value of 16 is shown as "16 A".
                MainCurrent = $"{controlUnit.GetDynamicPropertyValue(AlvoNor.Products.Helper.MainCurrentProperty)} A";
                // Uses the type of the control unit's first content item and appends an asterisk
                // marker.
                MainCable = $"{controlUnit.Content.FirstOrDefault()?.Item?.Type?.Current} *";
            }
            // Set whether or not a control unit exists; a null anywhere in the chain interpolates
            // as empty, so the text becomes " **".
            LCDDisplayCable = $"{minireg?.Data?.ExternalInletOutputThermalSensor?.Content.FirstOrDefault()?.Item?.Type?.Current} **";
        }

        public string MainBreaker { get; set; }

        public string MainCurrent { get; set; }
        public string MainCable { get; set; }

        public string LCDDisplayCable { get; set; }
        protected override void CreateReportProperties(List<IProperty> reportProperties)
        {
            // Adds the four definitions to the ReportProperties member in a fixed order.
            ReportProperties.Add(MainBreakerProperty);
            ReportProperties.Add(MainCurrentProperty);
            ReportProperties.Add(MainCableProperty);
            ReportProperties.Add(LCDDisplayCableProperty);
        }
        protected override string GetProductText()
        {
            return Resources.RegulationBasicPropertiesText;
        }
    }
}
