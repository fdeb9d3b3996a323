/*
 * Builds the report entry for an air filter: the constructor takes Count from the product and
 * picks a single inlet and outlet air port, from which the static pressure drop is computed on
 * each read. The property lists show filtration class as read-only, filter content, a fixed
 * recommended final pressure loss, and clean-filter pressure drops per context.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Filter;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DesignProductHelper = AlvoNor.Products.Helper;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace AlvoNor.Core.Report.ProductData
{
    public class FilterData : BaseItem
    {
        public static readonly IProperty RecomendedFinalPressureLossProperty;

        static FilterData()
        {
            // Binds the RecomendedFinalPressureLoss getter to a property labelled with the
            // RecommendedFinalPressureLoss resource; it is added to the report list only.
            RecomendedFinalPressureLossProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<FilterData>(nameof(RecomendedFinalPressureLoss), true, true, new ResourceValue<string>("RecommendedFinalPressureLoss"));
        }

        public FilterData(Product filter, UnitData unitData, bool isComponent) : base(filter, unitData, isComponent)
        {
            Count = filter.Count();

            var ports = Value.Ports();
            var inlets = ports.Where(p => Value.IsInput(p) && p.IsAirFlowPort());
            // As in the heater, a side with zero or several air ports gives null to SetPorts.
            var inlet = inlets.IsNullOrEmpty() || inlets.Count() > 1 ? null : inlets.FirstOrDefault();
            var outlets = ports.Where(p => !Value.IsInput(p) && p.IsAirFlowPort());
            var outlet = outlets.IsNullOrEmpty() || outlets.Count() > 1 ? null : outlets.FirstOrDefault();
            SetPorts(inlet, outlet);
            // Only the inlet port is subscribed, and the handler reacts to inlet flow changes
            // alone.
            InletInputPort.PropertyChanged += OnPortPortPropertyChanged;
        }

        public double AirStaticPressureDrop => Helper.GetStaticPressureDrop(InletInputPort, InletOutputPort, Context);

        /// <summary>
        /// Returns the same fixed text for every filter, independent of the product or context.
        /// </summary>
        public string RecomendedFinalPressureLoss => "250 Pa";

        protected override void CreateProperties(IList<IProperty> properties)
        {
            base.CreateProperties(properties);

            var filtrationClassProperty = ValueProperty.SubProperty(Specification.FiltrationClassIProperty.CloneWithForcedMetadata());
            // Filtration class is marked read-only here and again in CreateReportProperties,
            // because each list builds its own sub-property.
            Metadata.IsReadOnly[filtrationClassProperty.Metadata] = true;
            properties.Add(filtrationClassProperty);

            properties.Add(CreateAirStaticPressureDrop<FilterData>("AirStaticPressureDrop"));
        }

        protected override void CreateReportProperties(List<IProperty> reportProperties)
        {
            var filtrationClassProperty = ValueProperty.SubProperty(Specification.FiltrationClassIProperty.CloneWithForcedMetadata());
            reportProperties.Add(filtrationClassProperty);
            Metadata.IsReadOnly[filtrationClassProperty.Metadata] = true;

            reportProperties.Add(ValueProperty.SubProperty(DesignProductHelper.FilterContentProperty.Property));

            reportProperties.Add(RecomendedFinalPressureLossProperty);

            base.CreateReportProperties(reportProperties);
        }

        protected override void CreateContextualProperties(List<IProperty> contextualProperties, string[] contexts)
        {
            // Entries are added only when the first context is the summer context: contexts
            // {Summer, Winter} give two clean-filter pressure drops, while {Winter, Summer} or an
            // empty array give none.
            if (contexts.FirstOrDefault() == Contexts.SummerContextId)
            {
                foreach (var context in contexts)
                {
                    contextualProperties.Add(new PressureGradientProperty(InletInputPort, InletOutputPort, context, new ResourceValue<string>("CleanFilterPressureDrop")));
                }
            }
        }

        private void OnPortPortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Contains("Flow"))
            {
                if (sender == InletInputPort)
                {
                    OnPropertyChanged(nameof(AirStaticPressureDrop));
                }
            }
        }
    }
}
