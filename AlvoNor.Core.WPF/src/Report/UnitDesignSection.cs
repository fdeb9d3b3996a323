/*
 * A report section that fills its flow document with text lines describing a unit's design once
 * the report has loaded its static content. It first registers itself with the report when
 * initialized, so the report can call its IReportControl members. When the document is ready, it
 * adds a line for the design type, adds dismountable and exterior-design lines only if those
 * specification flags are true, and ends with the filter access type. The page connect and
 * disconnect hooks do nothing.
 */
using AlvoNor.Core.Project;
using AlvoNor.Products;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;
using LorsaRa.Modelling.WPF.Reports;
using LorsaRa.UI.WPF.Reports;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.UI.WPF.PropertyDefinitions;
using LorsaRa.Common.Connections;
using System;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.Scene;

namespace AlvoNor.Core.WPF.Report;

public class UnitDesignSection
    : Section,
        IReportControl
{
    #region Dependency Properties

    /// <summary>
    /// Represents a dependency property that holds a reference to an UnitData.
    /// </summary>
    public static readonly DependencyProperty UnitDataProperty =
        DependencyProperty.Register(
            "UnitData",
            typeof(UnitData),
            typeof(UnitDesignSection),
            new PropertyMetadata(null)
        );

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the UnitData.
    /// </summary>
    public UnitData? UnitData
    {
        get { return (UnitData?)GetValue(UnitDataProperty); }
        set { SetValue(UnitDataProperty, value); }
    }

    #endregion

    #region IReportControl members

    /// <summary>
    /// Will be called when the owning DocumentRenderBase loaded all its static content in the Flowdocument
    /// </summary>
    public void OnFlowDocumentReady()
    {
        // Without unit data or a unit, the section stays empty.
        var hvacUnit = UnitData?.HVACUnit;
        if (hvacUnit == null)
            return;

        // The cast uses as, so any property value that is not a string is passed to AddLine as
        // null.
        var designType =
            LorsaRa.UI.WPF.PropertyDefinitions.Helper.GetPropertyValue(
                AlvoNor.Products.Helper.UnitDesignProperty.Property,
                hvacUnit.Specification
                ) as string;
        // The calls to AddLine run in display order: design type, then the flags, then filter
        // access.
        AddLine(designType);

        // Each flag adds its line only when it is true. A false flag adds nothing, which leaves no
        // blank line.
        if (hvacUnit.Specification.Value<bool>(AlvoNor.Products.Helper.IsDismountableProperty))
        {
            AddLine(AlvoNor.Products.Properties.Resources.IsDismountable);
        }

        if (hvacUnit.Specification.Value<bool>(AlvoNor.Products.Helper.ExteriorDesignProperty))
        {
            AddLine(AlvoNor.Products.Properties.Resources.ExteriorDesign);
        }

        var filterAccessType =
            LorsaRa.UI.WPF.PropertyDefinitions.Helper.GetPropertyValue(
                AlvoNor.Products.Helper.FilterAccessProperty.Property,
                hvacUnit.Specification
                ) as string;
        AddLine(filterAccessType);
    }

    /// <summary>
    /// Will be called when the hosting DocumentRenderBase is displayed
    /// </summary>
    public void OnPageConnected()
    {
    }

    /// <summary>
    /// Will be called when the hosting DocumentRenderBase is hidden
    /// </summary>
    public void OnPageDisconnected()
    {
    }

    #endregion

    #region Protected Members

    /// <summary>
    /// Registration comes after base initialization, so the report can later call
    /// OnFlowDocumentReady on this section.
    /// </summary>
    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        LorsaRa.UI.WPF.Reports.Report.AddReportControl(this);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Each line becomes its own paragraph, with a 10-unit horizontal margin, a 2-unit vertical
    /// margin and no padding.
    /// </summary>
    private void AddLine(string? text)
    {
        Blocks.Add(new Paragraph(new Run(text))
            {
                Margin = new Thickness(10, 2, 10, 2),
                Padding = new Thickness(0)
            });
    }

    #endregion
}
