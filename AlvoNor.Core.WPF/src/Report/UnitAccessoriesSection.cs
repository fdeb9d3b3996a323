/*
 * Lists a unit's components as report paragraphs, counted by product. Setting UnitData runs
 * GenerateContent, which stores the lines in Content. OnFlowDocumentReady then turns each line
 * into an indented paragraph, so UnitData must be set before the flow document is ready. Flange
 * connector accessories are included, the unit product itself is removed, and sensor types from
 * the unit's MAR components follow under a sensor heading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.UI.WPF.Reports;
using AlvoNor.Core.Project;

namespace AlvoNor.Core.WPF.Report
{

  public class UnitAccessoriesSection: Section, IReportControl
  {
    #region Construction and Destruction

    public UnitAccessoriesSection()
    {
      Report.AddReportControl(this);
    }

    #endregion

    #region Public Properties

    public UnitData UnitData
    {
      get
      {
        return (UnitData)GetValue(UnitDataProperty);
      }
      set
      {
        SetValue(UnitDataProperty, value);
      }
    }

    /// <summary>
    /// Content is only written by GenerateContent; it stays null until UnitData is set to a
    /// non-null value.
    /// </summary>
    public string[] Content
    {
      get;
      private set;
    }

    #endregion

    #region IReportControl Members

    /// <summary>
    /// Each call appends paragraphs; nothing clears Blocks first.
    /// </summary>
    public void OnFlowDocumentReady()
    {
      if (Content == null)
        return;

      foreach (string s in Content)
      {
        AddLine(s);
      }
    }

    public void OnPageConnected()
    {
    }

    public void OnPageDisconnected()
    {
    }

    #endregion

    #region Private Methods

    private void GenerateContent()
    {
      UnitData unitData = UnitData;

      if (unitData == null)
        return;

      List<Product> composition = new List<Product>();
      composition.AddNotContained(unitData.Components);

      composition.AddNotContained(unitData.Accessories.Where(a =>
        a.Specification is LorsaRa.Products.HVAC.Components.FlangeConnector.Specification));

      // Any product with a unit specification is dropped, so only parts of the unit are listed.
      composition.Remove(c => c.Specification is LorsaRa.Products.HVAC.Units.Specification);

      List<string> content = new List<string>();
      // Products treated as equal by ProductsComparer form one group, whose size becomes the
      // count. For example, three equal dampers become "3 x name: type".
      foreach (IGrouping<Product, Product> productGroup in composition.GroupBy(c => c,
        AlvoNor.Products.Helper.ProductsComparer))
      {
        int count = productGroup.Count();
        Product p = productGroup.First();

        string name = p.Name?.Current;
        string type = p.Type?.Current;
        if (string.IsNullOrEmpty(type) && string.IsNullOrEmpty(name))
          continue;

        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(type))
        {
          content.Add($"{count} x {name}: {type}");
        }
        else if (!string.IsNullOrEmpty(name))
        {
          content.Add($"{count} x {name}");
        }
        else if (!string.IsNullOrEmpty(type))
        {
          content.Add($"{count} x {type}");
        }
      }

      // Sensors are not grouped: each non-empty sensor type gets its own line. The heading line is
      // added whenever any sensor exists, even if every type is empty.
      Product[] sensors = UnitData.MARComponents.Where(p =>
        p.Specification is AlvoNor.Products.G9.Sensor.General.Specification).ToArray();
      if (sensors.Length > 0)
      {
        content.Add(AlvoNor.Products.Properties.Resources.Sensor + ": ");
        for (int sensorIndex = 0; sensorIndex < sensors.Length; sensorIndex++)
        {
          if (string.IsNullOrEmpty(sensors[sensorIndex].Type?.Current))
            continue;

          content.Add(sensors[sensorIndex].Type.Current);
        }
      }

      Content = content.ToArray();
    }

    /// <summary>
    /// Each line is a paragraph with 10 left/right and 2 top/bottom margin.
    /// </summary>
    private void AddLine(string text)
    {
      Blocks.Add(new Paragraph(new Run(text))
      {
        Margin = new Thickness(10.0, 2.0, 10.0, 2.0),
        Padding = new Thickness(0.0),
      });
    }

    private static void OnUnitDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as UnitAccessoriesSection).GenerateContent();
    }

    #endregion

    #region Public Static Fields

    public static readonly DependencyProperty UnitDataProperty =
      DependencyProperty.Register("UnitData", typeof(UnitData), typeof(UnitAccessoriesSection),
      new PropertyMetadata(default(UnitData), OnUnitDataChanged));

    #endregion
  }
}
