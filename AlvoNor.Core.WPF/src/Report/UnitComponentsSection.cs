/*
 * Builds the report text listing an HVAC unit's full composition: the unit, its roof, components,
 * sensors, flange connectors, parts from the unit's full content and, optionally, mixing valves.
 * Changing UnitData, AddCondensationUnits or AddMixingValves runs GenerateContent again, which
 * fills Content. OnFlowDocumentReady then renders each line as a paragraph. Products that must be
 * ordered separately are marked with asterisk tags, and the matching notes follow the item lines
 * after a blank line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using LorsaRa.Products.HVAC;
using LorsaRa.UI.WPF.Reports;
using AlvoNor.Core.Project;

namespace AlvoNor.Core.WPF.Report
{

  public class UnitComponentsSection: Section, IReportControl
  {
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
    /// Defaults to true. When false, condensation units and items whose type matches one of their
    /// controller module types are left out.
    /// </summary>
    public bool AddCondensationUnits
    {
      get
      {
        return (bool)(GetValue(AddCondensationUnitsProperty));
      }
      set
      {
        SetValue(AddCondensationUnitsProperty, value);
      }
    }

    public bool AddMixingValves
    {
      get
      {
        return (bool)(GetValue(AddMixingValvesProperty));
      }
      set
      {
        SetValue(AddMixingValvesProperty, value);
      }
    }

    public string[] Content
    {
      get;
      private set;
    }

    #endregion

    #region IReportControl Members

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

    #region Protected Methods

    /// <summary>
    /// Registration with the report happens at initialization, after any properties set in markup
    /// are applied.
    /// </summary>
    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);

      Report.AddReportControl(this);
    }

    /// <summary>
    /// An empty line becomes a zero-margin paragraph, which serves as the gap between items and
    /// memo notes.
    /// </summary>
    private void AddLine(string text)
    {
      if (string.IsNullOrEmpty(text))
      {
        Blocks.Add(new Paragraph(new Run(text))
        {
          Margin = new Thickness(0.0),
          Padding = new Thickness(0.0),
        });
        return;
      }

      Blocks.Add(new Paragraph(new Run(text))
      {
        Margin = new Thickness(10.0, 2.0, 10.0, 2.0),
        Padding = new Thickness(0.0),
      });
    }

    private void GenerateContent()
    {
      UnitData unitData = UnitData;

      // Without a unit, Content is reset to null so no paragraphs are added.
      if (unitData?.Unit == null)
      {
        Content = null;
        return;
      }

      List<Product> composition = new List<Product>();
      composition.AddNotNull(unitData.HVACUnit);
      // The recuperator's roof is added only when the unit has a roof.
      if (unitData.HasRoof && (unitData.HVACUnit.Specification is LorsaRa.Products.HVAC.Units.Recuperator.Specification))
      {
        composition.Add((unitData.HVACUnit.Specification as LorsaRa.Products.HVAC.Units.Recuperator.Specification).Roof);
      }

      composition.AddNotContained(unitData.Components);

      composition.AddNotContained(unitData.MARComponents.Where(c => c.Specification is AlvoNor.Products.G9.Sensor.General.Specification));

      composition.AddNotContained(unitData.Accessories.Where(c => c.Specification is LorsaRa.Products.HVAC.Components.FlangeConnector.Specification));

      IEnumerable<IItemQuantity<Product, double>> allContent = unitData.Unit.AllContent();
      // Gathers the communication and power regulation module types of every condensation unit, so
      // that matching controllers can be excluded or marked.
      HashSet<string> controllerTypes = new HashSet<string>();
      foreach (IItemQuantity<Product, double> item in allContent)
      {
        AlvoNor.Products.UU.Specification specification = item.Item.Specification as AlvoNor.Products.UU.Specification;

        if (specification != null)
        {
          controllerTypes.AddNotNull(specification.CommunicationModuleType);
          controllerTypes.AddNotNull(specification.PowerRegulationModuleType);
        }
      }

      foreach (IItemQuantity<Product, double> item in allContent)
      {
        if (!AddCondensationUnits && (controllerTypes != null))
        {
          if (controllerTypes.Contains(item.Item.Type?.Current))
            continue;
        }

        // Quantity-based parts are added once per unit of quantity so that grouping counts them.
        // For example, Quantity 2.0 runs the loop for i = 0 and 1, giving two entries and "2 x".
        if (item.Item.Specification is AlvoNor.Products.G8.G4.Siphon.Specification)
        {
          for (int i = 0; i < item.Quantity; i++)
            composition.Add(item.Item);
        }
        else if (item.Item.Specification is AlvoNor.Products.UU.Specification)
        {
          if (!AddCondensationUnits)
            continue;

          for (int i = 0; i < item.Quantity; i++)
            composition.Add(item.Item);
        }
        else if (item.Item.Value<bool>(AlvoNor.Products.Helper.IsGeneratedComponentProperty))
        {
          for (int i = 0; i < item.Quantity; i++)
            composition.Add(item.Item);
        }
      }

      if (AddMixingValves)
      {
        Product valve = unitData.WaterHeaterWaterMixingValve;
        if (valve != null)
          composition.AddNotContained(valve);

        valve = unitData.WaterCoolerWaterMixingValve;
        if (valve != null)
          composition.AddNotContained(valve);
      }

      List<string> content = new List<string>();
      List<string> memos = new List<string>();
      foreach (IGrouping<Product, Product> productGroup in composition.GroupBy(c => c,
        AlvoNor.Products.Helper.ProductsComparer))
      {
        int count = productGroup.Count();
        Product p = productGroup.First();

        string name = p.Name?.Current;
        string type = p.Type?.Current;
        if (string.IsNullOrEmpty(type) && string.IsNullOrEmpty(name))
          continue;

        // Condensation units, siphons and their controllers get the separate-order note.
        if ((p.Specification is AlvoNor.Products.UU.Specification) || (p.Specification is AlvoNor.Products.G8.G4.Siphon.Specification) ||
          controllerTypes.Contains(type))
        {
          AddItemWithMemo(content, memos, $"{count} x {name}: {type}", AlvoNor.Core.Properties.Resources.HasToBeOrderedSeparately);
        }
        else if (p.Specification is LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification)
        {
          // A mixing valve is listed only when it has a regulated product; otherwise it produces
          // no line.
          if ((p.Specification as LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification).RegulatedProduct != null)
          {
            if (type != null && type.StartsWith("ESUCH "))
              AddItemWithMemo(content, memos, $"{count} x {name}: {type}", AlvoNor.Core.Properties.Resources.HasToBeOrderedSeparately);
            else
              AddItemWithMemo(content, memos, $"{count} x {name}: {type}", AlvoNor.Core.Properties.Resources.HasToBeOrderedSeparately);
          }
        }
        else if (p.Specification is LorsaRa.Products.HVAC.Components.Damper.Specification)
        {
          AddItemWithMemo(content, memos, $"{count} x {name}: {type}", AlvoNor.Core.Properties.Resources.DamperHasToBeOrderedSeparately);
        }
        else if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(type))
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

      if (memos.Count > 0)
      {
        // Result: item lines, one empty line, then the notes, such as "*) note text".
        Content = content.Concat(new string[] { string.Empty }).Concat(memos).ToArray();
      }
      else
      {
        Content = content.ToArray();
      }
    }

    /// <summary>
    /// Reuses the tag of a note already present, found by a note ending with the same text;
    /// otherwise the note gets a new tag based on how many notes exist. For example, the first
    /// damper gets "*)" and a later separately ordered unit gets "**)".
    /// </summary>
    internal static void AddItemWithMemo(List<string> items, List<string> memos, string item, string memo)
    {
      int memoIndex = memos.IndexOf(i => i.EndsWith(memo), true);
      string memoText = null;
      if (memoIndex < 0)
      {
        memoText = GenerateMemoPrefix(memos.Count);

        memos.Add(memoText + " " + memo);
      }
      else
      {
        memoText = GenerateMemoPrefix(memoIndex);
      }

      items.Add(item + " " + memoText);
    }

    /// <summary>
    /// Indexes 0 to 3 map to one to four asterisks followed by ")".
    /// </summary>
    private static string GenerateMemoPrefix(int memoIndex)
    {
      if (memoIndex == 0)
        return "*)";

      if (memoIndex == 1)
        return "**)";

      if (memoIndex == 2)
        return "***)";

      if (memoIndex == 3)
        return "****)";

      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < memoIndex; i++)
      {
        sb.Append("*");
      }

      sb.Append(")");

      return sb.ToString();
    }

    private static void OnUnitDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as UnitComponentsSection).GenerateContent();
    }

    #endregion

    #region Public Static Fields

    public static readonly DependencyProperty UnitDataProperty =
      DependencyProperty.Register("UnitData", typeof(UnitData), typeof(UnitComponentsSection),
      new PropertyMetadata(default, OnUnitDataChanged));

    /// <summary>
    /// Defaults to true and shares the UnitData callback, so a change regenerates the content.
    /// </summary>
    public static readonly DependencyProperty AddCondensationUnitsProperty =
      DependencyProperty.Register("AddCondensationUnits", typeof(bool), typeof(UnitComponentsSection),
      new PropertyMetadata(true, OnUnitDataChanged));

    public static readonly DependencyProperty AddMixingValvesProperty =
      DependencyProperty.Register("AddMixingValves", typeof(bool), typeof(UnitComponentsSection),
      new PropertyMetadata(true, OnUnitDataChanged));


    #endregion
  }
}
