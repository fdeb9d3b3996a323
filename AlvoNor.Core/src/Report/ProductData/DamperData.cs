/*
 * Presents a damper product in the report, records its count, and resolves one air-flow inlet and
 * one air-flow outlet port. The constructor picks those ports and subscribes to flow changes on
 * the outlet. Those changes re-announce the static pressure drop, which is computed from both
 * ports in the current context. Property creation adds that drop and the actuator setting. For
 * stand-alone dampers, contextual creation adds one pressure-gradient row per context.
 */
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows.Connections;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace AlvoNor.Core.Report.ProductData
{
    public class DamperData : BaseItem
    {
        #region Constructor

        public DamperData (Product damper, UnitData unitData, bool isComponent)
            : base(damper, unitData, isComponent)

        {
            this.Count = damper.Count();

            IList<IConnectionPort> allConns = Value.Ports();

            // Ports are split by the direction the product reports, keeping only air-flow ports on
            // each side.
            var actInputs = allConns.Where(p => Value.IsInput(p) && p.IsAirFlowPort());

            // A side is resolved only when exactly one port qualifies. No ports, or two or more,
            // both give null: two air-flow inputs yield a null inlet.
            var fstInput = actInputs.IsNullOrEmpty() ? null : actInputs.Count() > 1 ? null : actInputs.FirstOrDefault();

            var actOutputs = allConns.Where(p => !Value.IsInput(p) && p.IsAirFlowPort());

            var fstOutput = actOutputs.IsNullOrEmpty() ? null : actOutputs.Count() > 1 ? null : actOutputs.FirstOrDefault();

            this.SetPorts(fstInput, fstOutput);

            // Only the outlet is watched, so flow changes raised by the inlet port alone do not
            // re-announce the pressure drop.
            this.InletOutputPort.PropertyChanged += OnPortPortPropertyChanged;
        }

        #endregion

        #region Public Properties

        public double AirStaticPressureDrop
        {
            get
            {
                return Helper.GetStaticPressureDrop(this.InletInputPort, this.InletOutputPort, this.Context);
            }
        }

        #endregion

        #region Protected

        protected override void CreateProperties(IList<IProperty> properties)
        {
            base.CreateProperties(properties);

            properties.Add(CreateAirStaticPressureDrop<DamperData>(nameof(AirStaticPressureDrop)));

            // The actuator entry is a sub-property of the value property, passed through
            // CloneWithForcedMetadata before its read-only metadata is set below.
            var actuatorProperty = LorsaRa.Common.PropertyDefinitions.Helper.CloneWithForcedMetadata(LorsaRa.Common.PropertyDefinitions.Helper.SubProperty(ValueProperty, LorsaRa.Products.HVAC.Components.Damper.Specification.ActuatorProperty));

            // The actuator is read-only only for a damper that is a component and whose unit
            // reports ContainsDigiReg. That flag alone decides the outcome.
            if (this.IsComponent)
            {
                if ((this.UnitData.HVACUnit != null && this.UnitData.ContainsDigiReg) || (this.UnitData.ContainsDigiReg))
                {
                    Metadata.IsReadOnly[actuatorProperty.Metadata] = true;
                }
            }

            properties.Add(actuatorProperty);
        }

        protected override void CreateContextualProperties(List<IProperty> contextualProperties, string[] contexts)
        {
            // Components get no contextual rows, and neither does a summer-without-recuperation
            // run, which is judged only by the first context in the array.
            if (this.IsComponent)
            {
                return;
            }

            if (contexts.FirstOrDefault() == Contexts.SummerWithoutRecuperationContextId)
            {
                return;
            }

            // Otherwise each context adds its own pressure-gradient row over the same inlet and
            // outlet pair.
            foreach (var context in contexts)
            {
                contextualProperties.Add(new PressureGradientProperty(this.InletInputPort, this.InletOutputPort, context));
            }
        }

        #endregion

        #region Private

        private void OnPortPortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property name containing "Flow" counts, but only when the sender is the outlet
            // port.
            if (e.PropertyName.Contains("Flow"))
            {
                if (sender == this.InletOutputPort)
                {
                    OnPropertyChanged(nameof(AirStaticPressureDrop));
                }
            }
        }
        #endregion

    }
}
