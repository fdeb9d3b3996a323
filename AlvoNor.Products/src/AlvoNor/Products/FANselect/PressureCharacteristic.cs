/*
 * A pressure graph characteristic tied to an article number that can ask an external service for
 * fan operating values. GetPropertyValues adds the pressure loss of connected inactive
 * characteristics to the external loss, scales the flow by PropertyValuesVolumeFlowRatio, and
 * sends both through the service helper. Current and input power in the reply are divided by the
 * same ratio before being added to the owner's values. Serialize and the nested Activator
 * round-trip the article number and ratio next to the base class axes.
 */
using LorsaRa.Common.Connections;
using LorsaRa.Common.Qualities;
using LorsaRa.Common.XML;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows.Connections;
using AlvoNor.Service.Common;
using System;
using System.Collections.Generic;

namespace AlvoNor.Products.FANselect
{
    public class PressureCharacteristic : VolumeFlowDependantGraphCharacteristic
    {
        /// <summary>
        /// Throws on a null or empty article number; the ratio defaults to 1.0, which leaves flows
        /// and results unscaled.
        /// </summary>
        public PressureCharacteristic(string articleNumber, IQuality<double> xAxisQuality, IQuality<double> yAxisQuality, double propertyValuesVolumeFlowRatio = 1.0)
            : base(xAxisQuality, yAxisQuality)
        {
            LorsaRa.Common.ValidationHelper.ValidateNonNullOrEmptyArgument(articleNumber, "articleNumber");

            this.ArticleNumber = articleNumber;
            this.PropertyValuesVolumeFlowRatio = propertyValuesVolumeFlowRatio;
        }

        public string ArticleNumber { get; set; }

        public double PropertyValuesVolumeFlowRatio { get; set; }

        /// <summary>
        /// Hides the base activator so deserialization builds this subclass with its own
        /// constructor arguments.
        /// </summary>
        public new class Activator : VolumeFlowDependantGraphCharacteristic.Activator
        {
            public override object CreateObject(IDeserializationData data)
            {
                return new PressureCharacteristic(
                    data.GetPropertyValue<string>("ArticleNumber", null), 
                    data.GetPropertyValue<IQuality<double>>("XAxisQuality", null), 
                    data.GetPropertyValue<IQuality<double>>("YAxisQuality", null),
                    data.GetPropertyValue<double>("PropertyValuesVolumeFlowRatio", 1.0)
                    );
            }
        }

        public override void Serialize(ISerializationData data)
        {
            data.Add(this.ArticleNumber, "ArticleNumber", SerializationType.ValueProperty);
            data.Add(this.PropertyValuesVolumeFlowRatio, "PropertyValuesVolumeFlowRatio", SerializationType.ValueProperty);
            
            base.Serialize(data);            
        }

        public void GetPropertyValues(Flow flow, double externPressureLoss, string contextId, IConnection[] connections, List<PropertyValue> ownerValues)
        {
            // Only inactive connected characteristics contribute; each gets its pressure state
            // computed for this context before its gradient is read.
            double additionalPressureLossByConnectedInactiveHidden = 0.0;
            foreach (var connection in connections)
            {
                var characteristic = connection.GetCharacteristic<ICharacteristic>();
                if (characteristic != null && !characteristic.IsActive)
                {
                    Processor.PressureState(connection, contextId);

                    var deltaPressure = characteristic.FlowToPressureGradient(1.0, flow);
                    // Only negative gradients count, and they are added as positive loss, e.g. a
                    // gradient of -20 raises the static pressure by 20.
                    if (deltaPressure < 0.0)
                    {
                        additionalPressureLossByConnectedInactiveHidden -= deltaPressure;
                    }
                }
            }

            FANSelectInputData data = new FANSelectInputData();
            data.ArticleNumber = this.ArticleNumber;
            // Trace with ratio 0.5: a flow of 2 is sent as 1, and a returned current of 3 is
            // reported as 6.
            data.VolumeFlow = flow.VolumeFlow() * this.PropertyValuesVolumeFlowRatio;
            data.StaticPressure = externPressureLoss + additionalPressureLossByConnectedInactiveHidden;

            // A failing service call is logged and swallowed, leaving ownerValues without any of
            // these entries.
            try
            {
                FANSelectResultData result = AlvoNor.Service.Common.Helper.ProcessWithService<FANSelectInputData, FANSelectResultData>(data);
                if (result != null && result.IsValid)
                {
                    ownerValues.Add(new PropertyValue("ImmediateCurrent", result.ImmediateCurrent / this.PropertyValuesVolumeFlowRatio));
                    ownerValues.Add(new PropertyValue("ImmediateInputPower", result.ImmediateInputPower / this.PropertyValuesVolumeFlowRatio));
                    ownerValues.Add(new PropertyValue("ImmediateRevolutions", result.ImmediateRevolutions));
                    ownerValues.Add(new PropertyValue("SFPClass", result.SFPClass));
                    ownerValues.Add(new PropertyValue("SFP", result.SFP));
                    // Reported as a boolean that is true only when the service returns exactly
                    // "2015".
                    ownerValues.Add(new PropertyValue("ERPClass2015", result.ERPClass == "2015"));
                    ownerValues.Add(new PropertyValue("ERPStaticEfficiency", result.ERPStaticEfficiency));
                }
            }
            catch(Exception ex)
            {
                LorsaRa.Common.ApplicationLog.Instance.AddException(ex);
            }
        }
    }
}
