/*
 * Summarises the basic electrical data of a DigiReg regulation for the report: main breaker type,
 * main current, main cable and display cable. The constructor reads these once from the
 * regulator's control unit and sensor data and stores them as strings. The four static property
 * definitions are bound to those strings by name and appended to the report list. The product row
 * text comes from a fixed resource.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using AlvoNor.Products.G9.DIGIREG;
using System;
using System.Collections.Generic;
using System.Linq;
using DIGIREG = AlvoNor.Products.G9.DIGIREG;

namespace AlvoNor.Core.Report.ProductData
{
    public class DigiRegRegulationBasicProperties : BaseItem
    {
        #region Public Static Fields

        /// <summary>
        /// These definitions are created once and shared by every instance. Each resolves its value
        /// through the named property on whichever instance it is read from.
        /// </summary>
        public static IProperty MainBreakerProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<DigiRegRegulationBasicProperties>(nameof(MainBreaker), true, true, new ResourceValue<string>("Digireg_MainBreakerType"));
        public static IProperty MainCurrentProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<DigiRegRegulationBasicProperties>(nameof(MainCurrent), true, true, new ResourceValue<string>("MainCurrent_Report"));
        public static IProperty MainCableProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<DigiRegRegulationBasicProperties>(nameof(MainCable), true, true, new ResourceValue<string>("MainCable"));
        public static IProperty LCDDisplayCableProperty = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<DigiRegRegulationBasicProperties>(nameof(LCDDisplayCable), true, true, new ResourceValue<string>("LCDDisplayCable"));
        #endregion

        #region Constructor

        public DigiRegRegulationBasicProperties(Product regulator, UnitData unitData, bool isComponent)
            : base(regulator, unitData, isComponent)
        {
            // Unlike the Corrigo and Digireg wrappers, this one is marked as having no cables.
            this.ContainsCables = false;

            var digireg = regulator.Specification as DIGIREG.Specification;

            // Without a control unit, the breaker, current and main cable values stay null.
            Product control = digireg?.Data?.ControlUnit;
            if (control != null)
            {
                this.MainBreaker = control.Value(Products.Helper.MainBreakerTypeProperty);
                // The current gets an " A" suffix, so a value of 16 reads "16 A".
                this.MainCurrent = control.Value(Products.Helper.MainCurrentProperty) + " A";
                // The main cable is the type of the control unit's first content item followed by
                // " *". If any link in the chain is null, the interpolation yields just " *".
                this.MainCable = $"{control?.Content?.FirstOrDefault()?.Item?.Type?.Current} *";
            }
            // Same pattern with a " **" marker, taken from the external inlet/outlet thermal
            // sensor. It runs whether or not a control unit was found.
            this.LCDDisplayCable = $"{digireg.Data?.ExternalInletOutputThermalSensor?.Content?.FirstOrDefault()?.Item?.Type?.Current} **";
        }
        #endregion Constructor

        #region Public Properties

        public string MainBreaker { get; private set; }
        public string MainCurrent { get; private set; }
        public string MainCable { get; private set; }
        public string LCDDisplayCable { get; private set; }

        #endregion Public Properties

        #region Protected

        protected override void CreateReportProperties(List<IProperty> reportProperties)
        {
            // Appends the four shared definitions to the instance's ReportProperties in a fixed
            // order: breaker, current, main cable, display cable.
            this.ReportProperties.Add(MainBreakerProperty);
            this.ReportProperties.Add(MainCurrentProperty);
            this.ReportProperties.Add(MainCableProperty);
            this.ReportProperties.Add(LCDDisplayCableProperty);
        }

        protected override string GetProductText()
        {
            return Core.Properties.Resources.RegulationBasicPropertiesText;
        }

        #endregion Protected
    }
}
