/*
 * Wraps a DigiReg regulation for the report, marks it as carrying cables, and titles its row as a
 * control unit. It exposes the revolution control setting as an editable technical property plus
 * report text, and a size taken from the specification. Report rows come from walking the
 * product's content. Heaters and direct evaporators are skipped, and water mixing valves are kept
 * only when they regulate a product. Each named item becomes a read-only component row keyed by
 * its content index. The property accessors assume the specification is a DIGIREG.Specification.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Properties;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.WaterMixingValve;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Products.G9.DIGIREG.ElectricHeater;
using System.Collections.Generic;
using DIGIREG = AlvoNor.Products.G9.DIGIREG;
using WaterMixingValve = LorsaRa.Products.HVAC.Components.WaterMixingValve;

namespace AlvoNor.Core.Report.ProductData
{
    public class DigiregData : BaseItem
    {
        #region Constructor

        public DigiregData(Product digireg, UnitData unitData, bool isComponent)
            : base(digireg, unitData, isComponent)
        {
            this.ContainsCables = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Starts from the helper's base text. Unless the type is NotSpecified, " - " and the
        /// matching resource description follow, so CAV gives base + " - " + the CAV description.
        /// An unlisted type leaves the bare separator.
        /// </summary>
        public string ReportRevolutionControlType
        {
            get
            {
                var regulationType = Products.Helper.GetRevolutionControl(this.Value);
                string text = Helper.GetRevolutionControlText(regulationType, this.Value);

                if (regulationType != Products.Helper.RevolutionControl.NotSpecified)
                {
                    text += " - ";
                    switch (regulationType)
                    {
                        case Products.Helper.RevolutionControl.VAV:
                            text += Core.Properties.Resources.RegulationVAV_Description;
                            break;
                        case Products.Helper.RevolutionControl.CAV:
                            text += Core.Properties.Resources.RegulationCAV_Desription;
                            break;
                        case Products.Helper.RevolutionControl.COP:
                            text += Core.Properties.Resources.RegulationCOP_Description;
                            break;
                    }
                }
                return text;
            }
        }

        /// <summary>
        /// The as-cast gives null for any other specification type, and the member access then
        /// throws.
        /// </summary>
        public Products.Helper.RevolutionControl RevolutionControlType
        {
            get { return ((this.Value.Specification as DIGIREG.Specification).RevolutionControlType); }
            set { (this.Value.Specification as DIGIREG.Specification).RevolutionControlType = value; }
        }

        /// <summary>
        /// Read-only, and returns the report string the specification supplies.
        /// </summary>
        public string Size
        {
            get { return ((this.Value.Specification as DIGIREG.Specification).ReportDigiregSize); }
        }

        #endregion

        #region Protected

        protected override string GetProductText()
        {
            return Core.Properties.Resources.MAR_ControlUnit;
        }

        protected override void CreateProperties(IList<IProperty> properties)
        {
            base.CreateProperties(properties);

            // Assigned to the technical group before being added after the base properties.
            var revolutionManagement = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<DigiregData>(nameof(RevolutionControlType), true, false, new ResourceValue<string>("RevolutionControlType"));
            Metadata.Group[revolutionManagement.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
            properties.Add(revolutionManagement);
        }

        protected override void CreateReportProperties(List<IProperty> reportProperties)
        {
            // i stays the content index even for skipped items, so component rows carry the item's
            // real position.
            for (int i = 0; i < this.Value.Content.Count; i++)
            {
                var contentItem = this.Value.Content[i].Item;
                if (!(contentItem.Specification is DIGIREG.ElectricHeater.Specification) && !(contentItem.Specification is DIGIREG.DirectEvaporator.Specification))
                {
                    // A water mixing valve passes only when its RegulatedProduct is set. Every
                    // other type not excluded above passes.
                    if (!(contentItem.Specification is WaterMixingValve.Specification) || ((contentItem.Specification as WaterMixingValve.Specification).RegulatedProduct != null))
                    {
                        // ?? falls back only when the current name is null, so an empty current
                        // name stays empty. A position is then appended: "Valve" with position "2"
                        // gives "Valve - 2", and a null name with that position still yields " -
                        // 2".
                        string name = contentItem.Name?.Current ?? contentItem.Specification?.Name;
                        var position = Products.Helper.Position(contentItem);
                        if (position != null)
                            name += " - " + position.Current;

                        if (!string.IsNullOrEmpty(name))
                        {
                            // The property is built from the plain name, while the displayed name
                            // may differ. Valves get a not-part-of-delivery suffix. Control units
                            // keep their name but pass the format "Digireg {0}".
                            string format = null;
                            string reportName = name;

                            if (contentItem.Specification is WaterMixingValve.Specification)
                            {
                                reportName += " " + Core.Properties.Resources.NotPartOfDelivery;
                            }
                            else if (contentItem.Specification is DIGIREG.ControlUnit.Specification)
                            {
                                format = "Digireg {0}";
                            }

                            var componentProp = new RegulationComponentProperty(name, i, format);
                            Metadata.IsReadOnly[componentProp.Metadata] = true;
                            Metadata.Name[componentProp.Metadata] = reportName;
                            reportProperties.Add(componentProp);
                        }

                        // The size row appears only when the item at index 0 passes both filters,
                        // whether or not it had a name. If that item is a heater, an evaporator or
                        // an unregulated valve, no size row appears at all.
                        if (i == 0)
                        {
                            // The size label uses the specification's SizePropertyName as the
                            // resource key.
                            var sizeName = (this.Value.Specification as DIGIREG.Specification).SizePropertyName;
                            var size = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<DigiregData>(nameof(Size), true, false, new ResourceValue<string>(sizeName));
                            Metadata.Group[size.Metadata] = LorsaRa.Common.Properties.Resources.Group_Technical;
                            reportProperties.Add(size);
                        }
                    }
                }

            }
        }
        #endregion
    }
}
