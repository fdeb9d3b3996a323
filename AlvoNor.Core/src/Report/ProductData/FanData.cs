/*
 * Builds the report entry for a fan: the static constructor relabels Count as a fan count for this
 * type, and the constructor takes Count from the HVAC unit's content quantity for this fan. The
 * Create… overrides list electrical and speed ratings, per-context power and revolutions,
 * conditional SFP and ERP values, and any regulator settings.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using AlvoNor.Core.Project;
using System.Collections.Generic;
using System.Linq;
using DesignProductHelper = AlvoNor.Products.Helper;
using ProductHelper = LorsaRa.Products.Helper;

namespace AlvoNor.Core.Report.ProductData
{
    public class FanData : BaseItem
    {
        static FanData()
        {
            // The label is set against typeof(FanData), so it applies to this type's Count
            // property.
            Metadata.Name.SetValue(CountProperty.Metadata, new ResourceValue<string>("NumberOfFans"), typeof(FanData));
        }

        public FanData(Product fan, UnitData unitData, bool isComponent) : base(fan, unitData, isComponent)
        {
            // When there is no HVAC unit, or the fan is not found in its content, Count keeps the
            // value set by the base constructor.
            if (UnitData.HVACUnit != null)
            {
                var itemQuantity = UnitData.HVACUnit.Content.FirstOrDefault(i => i.Item == fan);

                if (itemQuantity != null)
                {
                    Count = (int)itemQuantity.Quantity;
                }
            }
        }

        protected override void CreateProperties(IList<IProperty> properties)
        {
            base.CreateProperties(properties);

            properties.Add(ValueProperty.SubProperty(ProductHelper.RatedVoltageProperty.Property));
            properties.Add(ValueProperty.SubProperty(ProductHelper.RatedCurrentProperty.Property));
            properties.Add(ValueProperty.SubProperty(ProductHelper.InputPowerProperty.Property));
            properties.Add(ValueProperty.SubProperty(ProductHelper.ImmediateInputPowerProperty.ForContext(Context).Property));
            properties.Add(ValueProperty.SubProperty(ProductHelper.RevolutionsProperty.Property));
            properties.Add(ValueProperty.SubProperty(ProductHelper.ImmediateRevolutionsProperty.ForContext(Context).Property));

            // The SFP, SFP class, ERP static efficiency and ERP 2015 class entries go through
            // AddIfContains for the current context, unlike the ratings above, which are always
            // added.
            AddIfContains(properties, DesignProductHelper.SFPProperty, Context);
            AddIfContains(properties, DesignProductHelper.SFPClassProperty, Context);
            AddIfContains(properties, DesignProductHelper.ERPStaticEfficiencyProperty, Context);
            AddIfContains(properties, DesignProductHelper.ERPClass2015Property, Context);

            // When the specification has a regulator, each of its settings is wrapped as a path
            // Product specification → regulator → setting and added as a batch.
            Specification spec = Value.Specification as Specification;
            if (spec.Regulator != null)
                properties.Add(spec.Regulator.Specification.SettingsProperties.Select(p => Product.SpecificationProperty.SubProperty(Specification.RegulatorProperty.SubProperty(p))));
        }

        protected override void CreateReportProperties(List<IProperty> reportProperties)
        {
            reportProperties.Add(ValueProperty.SubProperty(ProductHelper.RatedVoltageProperty.Property));
            reportProperties.Add(ValueProperty.SubProperty(ProductHelper.RatedCurrentProperty.Property));
            reportProperties.Add(ValueProperty.SubProperty(ProductHelper.InputPowerProperty.Property));
            reportProperties.Add(ValueProperty.SubProperty(ProductHelper.RevolutionsProperty.Property));

            base.CreateReportProperties(reportProperties);
        }

        /// <summary>
        /// Separate loops keep entries grouped by kind: for contexts {A, B} the order is power A,
        /// power B, revolutions A, revolutions B, then SFP A, SFP B, and so on, rather than
        /// interleaving kinds per context.
        /// </summary>
        protected override void CreateContextualProperties(List<IProperty> contextualProperties, string[] contexts)
        {
            foreach (var context in contexts)
            {
                contextualProperties.Add(ValueProperty.SubProperty(ProductHelper.ImmediateInputPowerProperty.ForContext(context).Property));
            }

            foreach (var context in contexts)
            {
                contextualProperties.Add(ValueProperty.SubProperty(ProductHelper.ImmediateRevolutionsProperty.ForContext(context).Property));
            }

            foreach (var context in contexts)
            {
                AddIfContains(contextualProperties, DesignProductHelper.SFPProperty, context);
            }

            foreach (var context in contexts)
            {
                AddIfContains(contextualProperties, DesignProductHelper.SFPClassProperty, context);
            }

            foreach (var context in contexts)
            {
                AddIfContains(contextualProperties, DesignProductHelper.ERPStaticEfficiencyProperty, context);
            }

            foreach (var context in contexts)
            {
                AddIfContains(contextualProperties, DesignProductHelper.ERPClass2015Property, context);
            }
        }
    }
}
