/*
 * Wraps a Corrigo regulation product for the report, marks it as carrying cables, and exposes its
 * revolution control setting both as an editable property and as report text. The editable
 * property reads and writes the product specification directly, so it needs that specification to
 * be a CORRIGO.Specification. Report rows come from walking the product's content list. Electric
 * heater items are skipped, and each remaining item with a name becomes a read-only component row
 * keyed by its content index.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using AlvoNor.Core.Project;
using AlvoNor.Products;
using AlvoNor.Products.G9.CORRIGO;
using AlvoNor.Products.G9.CORRIGO.ElectricHeater;
using System.Collections.Generic;
using CORRIGO = AlvoNor.Products.G9.CORRIGO;

namespace AlvoNor.Core.Report.ProductData
{
    public class CorrigoData : BaseItem
    {
        #region Constructor

        public CorrigoData(Product digireg, UnitData unitData, bool isComponent)
            : base(digireg, unitData, isComponent)
        {
            this.ContainsCables = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Starts from the helper's base text for the control type. Unless the type is
        /// NotSpecified, " - " and the matching resource description follow, so VAV gives base text
        /// + " - " + the VAV description. A type outside the three listed cases keeps the trailing
        /// separator with nothing after it.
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
        /// throws on both get and set.
        /// </summary>
        public Products.Helper.RevolutionControl RevolutionControlType
        {
            get { return ((this.Value.Specification as CORRIGO.Specification).RevolutionControlType); }
            set { (this.Value.Specification as CORRIGO.Specification).RevolutionControlType = value; }
        }

        #endregion

        #region Protected

        protected override void CreateProperties(IList<IProperty> properties)
        {
            base.CreateProperties(properties);

            // Added after the base properties, under the same resource key as the read-only entry
            // built for the report rows.
            properties.Add(LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<CorrigoData>(nameof(RevolutionControlType), true, false, new ResourceValue<string>("RevolutionControlType")));
        }

        protected override void CreateReportProperties(List<IProperty> reportProperties)
        {
            // i stays the position in Content even when items are skipped, so each component row
            // carries its item's real index.
            for (int i = 0; i < this.Value.Content.Count; i++)
            {
                var contentItem = this.Value.Content[i].Item;
                if (!(contentItem.Specification is CORRIGO.ElectricHeater.Specification))
                {
                    // The name falls back from the item's current name to its specification name
                    // when the first is null or empty.
                    string name = null;
                    if (contentItem.Name != null)
                    {
                        name = contentItem.Name.Current;
                    }

                    if (string.IsNullOrEmpty(name) && contentItem.Specification != null)
                    {
                        name = contentItem.Specification.Name;
                    }

                    // A position, if any, is appended: "Fan" with position "Supply" gives "Fan -
                    // Supply". A null name with a position still yields " - Supply", which is
                    // non-empty and so still gets a row.
                    var position = Products.Helper.Position(contentItem);
                    if (position != null)
                        name += " - " + position.Current;

                    if (!string.IsNullOrEmpty(name))
                    {
                        var componentProp = new RegulationComponentProperty(name, i, null);
                        Metadata.IsReadOnly[componentProp.Metadata] = true;
                        Metadata.Name[componentProp.Metadata] = name;
                        reportProperties.Add(componentProp);
                    }


                    // The read-only revolution control property is built for every non-heater
                    // item, whether or not that item got a component row.
                    IProperty revolutionManagement = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOfReadOnly<CorrigoData>(nameof(RevolutionControlType), new ResourceValue<string>("RevolutionControlType"));
                    LorsaRa.Common.Collections.Helper.Concat(reportProperties, new[] { revolutionManagement });
                }
            }
        }
        #endregion

    }
}
