/*
 * Provides the application's print report, bound to a project document through DataContext.
 * Printing and print preview are allowed only when the base allows them and at least one product
 * in the project has non-empty unit content. Static helpers build the property lists and column
 * layout for the heater and cooler mixing valve tables. A static helper finds the page range that
 * the table of contents should cover.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Documents;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.Qualities;
using static LorsaRa.Common.Qualities.SI.Derived;
using static LorsaRa.Common.Qualities.Units;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.WPF;
using LorsaRa.Modelling;
using LorsaRa.Modelling.WPF;
using LorsaRa.Modelling.WPF.Reports;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Noises;
using LorsaRa.Physics.WPF;
using LorsaRa.Physics.WPF.GraphCharacteristics;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.UI.WPF;
using static LorsaRa.UI.WPF.DnDAdorner;
using LorsaRa.UI.WPF.Reports;
using AlvoNor.Core.Project;
using AlvoNor.Core.Report;
using AlvoNor.Core.WPF.Report;
using AlvoNor.Products;
using AlvoNor.Products.G7;
using AlvoNor.Products.G9;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Documents;
using System.Windows.Media.Media3D;

namespace AlvoNor.Core.WPF.Report
{
    public class Report : LorsaRa.UI.WPF.Reports.Report
    {
        /// <summary>
        /// A ComponentResourceKey lets templates find the top page border resource by this type and
        /// the "TopBorder" id.
        /// </summary>
        public static object PageBorderTopKey = new ComponentResourceKey(typeof(AlvoNor.Core.WPF.Report.Report), "TopBorder");

        public Report(Func<LorsaRa.UI.WPF.Reports.Report, LorsaRa.UI.WPF.Reports.ReportTemplate> createReportTemplate, string pageBorderImagePath, string pageBorderImagePath2) : base(createReportTemplate)
        {
            PageBorderImagePath = pageBorderImagePath;
            PageBorderImagePath2 = pageBorderImagePath2;
        }

        /// <summary>
        /// Returns null unless DataContext is a Document of Project. Callers such as CanPrint must
        /// handle that case.
        /// </summary>
        public AlvoNor.Core.Project.Project Project
        {
            get
            {
                if (!(DataContext is Document<AlvoNor.Core.Project.Project> p))
                    return null;
                return p.Data;
            }
        }

        public string PageBorderImagePath { get; private set; }
        public string PageBorderImagePath2 { get; private set; }

        /// <summary>
        /// Returns true as soon as one product has non-empty unit content. A project with no
        /// products, or only empty ones, cannot be printed.
        /// </summary>
        public override bool CanPrint
        {
            get
            {
                if (!base.CanPrint)
                    return false;
                AlvoNor.Core.Project.Project p = Project;
                if (p.IsNull() || p.Products == null)
                    return false;
                foreach (UnitData unitData in p.Products)
                {
                    if (!unitData.Unit.Content.IsEmpty())
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Applies the same product-content test as CanPrint, starting from the base preview check.
        /// </summary>
        public override bool CanPrintPreview
        {
            get
            {
                if (!base.CanPrintPreview)
                    return false;
                AlvoNor.Core.Project.Project p = Project;
                if (p.IsNull() || p.Products == null)
                    return false;
                foreach (UnitData unitData in p.Products)
                {
                    if (!unitData.Unit.Content.IsEmpty())
                        return true;
                }
                return false;
            }
        }

        public static IProperty[] HeaterMixingValveContentProperties
        {
            get
            {
                return CreateWaterMixingValveContentProperties("ESUComponents");
            }
        }

        public static IProperty[] CoolerMixingValveContentProperties
        {
            get
            {
                return CreateWaterMixingValveContentProperties("ESUCHComponents");
            }
        }

        /// <summary>
        /// Builds the position, name and type columns from clones of the shared properties. Width
        /// and header are stored against each clone's Metadata object. The star widths 0.2, 0.4 and
        /// 0.4 split the table 1:2:2. Each call makes new clones.
        /// </summary>
        private static IProperty[] CreateWaterMixingValveContentProperties(string name)
        {
            IProperty[] props = new IProperty[] { Products.Helper.PositionProperty.Property.CloneWithForcedMetadata(), LorsaRa.Data.ItemWithNameDescription.NameProperty.CloneWithForcedMetadata(), Product.TypeProperty.CloneWithForcedMetadata() };
            LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableColumnWidth[props[0].Metadata] = new GridLength(0.2, GridUnitType.Star);
            LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableColumnWidth[props[1].Metadata] = new GridLength(0.4, GridUnitType.Star);
            LorsaRa.UI.WPF.Reports.Metadata.PropertiesTableColumnWidth[props[2].Metadata] = new GridLength(0.4, GridUnitType.Star);
            // The name column's header becomes a resource string keyed by the given name, for
            // example "ESUComponents" for heaters.
            LorsaRa.Common.Metadata.Name.SetValue(props[1].Metadata, new LorsaRa.Common.Collections.ResourceValue<string>(name));
            return props;
        }

        public static IProperty[] WaterMixingValveProperties
        {
            get
            {
                return new IProperty[] { Product.TypeProperty, 
                     Product.SpecificationProperty.SubProperty(AlvoNor.Products.G7.G1.ESU.Specification.KVSProperty, null), 
                     Product.SpecificationProperty.SubProperty(AlvoNor.Products.Helper.WaterMixingValveDesignProperty.Property, null) };
            }
        }

        #region Table of Contents
        /// <summary>
        /// When the enabled TableOfContent item is missing, both outputs are -1. When it is the
        /// last item in the list, both are 0. Otherwise startIndex is its page, and length runs to
        /// the first later enabled item whose page is greater. For example, if the contents are on
        /// page 2 and the following enabled items are on pages 2, 2 and 5, then length is 3. If no
        /// later page is greater, length is 1.
        /// </summary>
        public static void GetTableOfContentPageData(ReportSettingsData reportSettings, out int startIndex, out int length)
        {
            int idx = reportSettings.Items.IndexOf(i => i.IsEnabled && i.Id == "TableOfContent");
            if (idx < 0)
            {
                startIndex = -1;
                length = -1;
            }
            else if (reportSettings.Items.Count - 1 == idx)
            {
                startIndex = 0;
                length = 0;
            }
            else
            {
                // Template may be null when no report is current. It is passed on to GetPageIndex
                // as it is.
                LorsaRa.UI.WPF.Reports.ReportTemplate template = LorsaRa.UI.WPF.Reports.Report.Current?.Template;
                startIndex = TableOfContent.GetPageIndex(reportSettings.Items[idx], template);
                int mi = startIndex;
                for (int i = idx + 1; i < reportSettings.Items.Count; i++)
                {
                    if (reportSettings.Items[i].IsEnabled)
                    {
                        mi = TableOfContent.GetPageIndex(reportSettings.Items[i], template);
                        if (mi > startIndex)
                            break;
                        else
                            mi = startIndex;
                    }
                }
                length = Math.Max(1, mi - startIndex);
            }
        }
        #endregion
    }
}
