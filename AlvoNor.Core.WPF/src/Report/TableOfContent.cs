/*
 * Builds a table-of-contents table from the current project's report content, using the report
 * template's page map to look up page numbers. Each entry becomes a tuple of page number, text and
 * left indent. When the project has more than one unit, unit heading rows (page -1) are added and
 * entries belonging to a unit are indented. Fewer than three units give a single name/page list;
 * three or more give two side-by-side columns. A placeholder control nested in the first row
 * rebuilds the table each time its page is connected, because the page numbers are only known once
 * the pages exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using LorsaRa.UI.WPF.Reports;

namespace AlvoNor.Core.WPF.Report
{

  public class TableOfContent : Table, IReportControl
  {
    #region Construction and Destruction

    public TableOfContent()
    {
      Report.AddReportControl(this);

      CellSpacing = 0d;
      FontSize = 11d;

      // The table starts with one row that holds only the placeholder; Regenerate then appends the
      // entry rows in a separate row group.
      RowGroups.Clear();
      TableRowGroup trg = new TableRowGroup();
      TableRow tr = new TableRow();
      tr.Cells.Add(new TableCell(new BlockUIContainer(new TableOfContentPlaceHolder(this))));
      trg.Rows.Add(tr);
      RowGroups.Add(trg);

      // Returns early and leaves only the placeholder row when there is no report template, no
      // project or no report content yet.
      Regenerate();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// When true, entries found on no page are skipped, and so are the title page and
    /// table-of-contents entries themselves.
    /// </summary>
    public bool CanIgnoreMissingItems
    {
      get
      {
        return (bool)(GetValue(CanIgnoreMissingIntemsProperty));
      }
      set
      {
        SetValue(CanIgnoreMissingIntemsProperty, value);
      }
    }

    public Report Report
    {
      get
      {
        return (Report)(GetValue(ReportProperty));
      }
      set
      {
        SetValue(ReportProperty, value);
      }
    }

    #endregion

    #region Public Static Methods

    /// <summary>
    /// Looks for the first page, in the page map's enumeration order, that holds a DataItem whose
    /// DataTemplateId equals the item's Id. Returns that page index, or -1 when there is no
    /// template or no match.
    /// </summary>
    public static int GetPageIndex(Core.Report.Item reportItem, ReportTemplate reportTemplate)
    {
      if (reportTemplate == null)
        return -1;

      foreach (KeyValuePair<int, IList<object>> kvp in reportTemplate.PageIndexToDataContexts)
      {
        foreach (Core.Report.DataItem item in kvp.Value.OfType<Core.Report.DataItem>())
        {
          if (item.DataTemplateId == reportItem.Id)
            return kvp.Key;
        }
      }

      return -1;
    }

    /// <summary>
    /// Matches by the exact data item held in a page's data-context list rather than by template
    /// id; returns -1 when the item is not found.
    /// </summary>
    public static int GetPageIndex(Core.Report.DataItem reportItem, ReportTemplate reportTemplate)
    {
      if (reportTemplate == null)
        return -1;

      foreach (KeyValuePair<int, IList<object>> kvp in reportTemplate.PageIndexToDataContexts)
      {
        if (kvp.Value.Contains(reportItem))
          return kvp.Key;
      }

      return -1;
    }

    #endregion

    #region IReportControl Members

    public void OnPageConnected()
    {
    }

    public void OnPageDisconnected()
    {
    }

    public void OnFlowDocumentReady()
    {
    }

    #endregion

    #region Private Methods

    private void Regenerate()
    {
      // An explicitly set Report takes priority; otherwise the report currently being built is
      // used.
      Report report = Report ?? Report.Current as Report;

      if (report?.Template == null)
        return;

      Core.Project.Project project = (report.DataContext as LorsaRa.Common.Documents.Document<Core.Project.Project>)?.Data;

      if (project == null)
        return;

      ReportTemplate reportTemplate = report.Template;

      // Each tuple holds a display page number (-1 for a unit heading), the text and the left
      // padding.
      List<Tuple<int, string, double>> pages = new List<Tuple<int, string, double>>();

      int unitCount = project.NonEmptyUnits.Count();

      Core.Project.UnitData lastUnitData = null;

      // Unit entries are indented by 20 only when there is more than one unit to tell apart.
      double offset = unitCount > 1 ? 20.0 : 0.0;

      Core.Report.DataItem[] content = project.ReportContent;

      if (content == null)
        return;

      // Title page entries are counted so the two-column layout can keep that many leading rows
      // full width; only entries actually added to the list are counted.
      int titlePageCount = 0;
      for (int contentIndex = 0; contentIndex < content.Length; contentIndex++)
      {
        Core.Report.DataItem dataItem = content[contentIndex];

        int pageIndex = GetPageIndex(dataItem, reportTemplate);

        // With CanIgnoreMissingItems false, a missing item is still listed: pageIndex -1 plus 1
        // gives 0, and AddCells shows no number for 0.
        if ((pageIndex < 0) && CanIgnoreMissingItems)
          continue;

        if (((dataItem.DataTemplateId == "TitlePage") ||
            (dataItem.DataTemplateId == "TableOfContent")) && CanIgnoreMissingItems)
          continue;

        // A heading is emitted each time the unit changes between consecutive entries. Its text is
        // the unit name and the unit text on two lines.
        if (dataItem.UnitData != lastUnitData)
        {
          lastUnitData = dataItem.UnitData;

          if ((lastUnitData != null) && (unitCount > 1))
          {
            string str = lastUnitData.Unit?.Name?.Current ?? string.Empty;
            str += "\n";
            str += lastUnitData.Text;
            pages.Add(Tuple.Create(-1, str, 0.0));
          }
        }

        // Entries with an empty name add no row, although they can still trigger a unit heading
        // above.
        if (!string.IsNullOrEmpty(dataItem.Name))
        {
          if (dataItem.UnitData != null)
          {
            pages.Add(Tuple.Create(pageIndex + 1, dataItem.Name, offset));
          }
          else
          {
            pages.Add(Tuple.Create(pageIndex + 1, dataItem.Name, 0.0));
          }

          if (dataItem.DataTemplateId == "TitlePage")
            titlePageCount++;
        }
      }

      TableRowGroup trg = new TableRowGroup();

      if (unitCount < 3)
      {
        Columns.Clear();
        Columns.Add(new TableColumn() { Width = new GridLength(0.8d, GridUnitType.Star) });
        Columns.Add(new TableColumn() { Width = new GridLength(0.2d, GridUnitType.Star) });
        // Page numbers are one-based: pageIndex 0 is shown as 1.
        for (int contentIndex = 0; contentIndex < pages.Count; contentIndex++)
        {
          Tuple<int, string, double> page = pages[contentIndex];
          var tr = new TableRow();
          AddCells(page, tr);

          trg.Rows.Add(tr);
        }
      }
      else
      {
        // Every unit heading counts toward titleCount, which decides where the left column stops.
        // For example, 5 units give 5/2+1 = 3, and the left loop breaks at the third heading, so 2
        // unit blocks go left and 3 go right.
        int titleCount = (unitCount / 2) + 1;

        Columns.Clear();
        // The five star columns are name, page, gap, name and page; the two name/page pairs get
        // equal widths.
        Columns.Add(new TableColumn() { Width = new GridLength(0.3875d, GridUnitType.Star) });
        Columns.Add(new TableColumn() { Width = new GridLength(0.7d * 0.125d, GridUnitType.Star) });
        Columns.Add(new TableColumn() { Width = new GridLength(0.05d, GridUnitType.Star) });
        Columns.Add(new TableColumn() { Width = new GridLength(0.3875d, GridUnitType.Star) });
        Columns.Add(new TableColumn() { Width = new GridLength(0.7d * 0.125d, GridUnitType.Star) });
        for (int contentIndex = 0; contentIndex < titlePageCount; contentIndex++)
        {
          Tuple<int, string, double> page = pages[contentIndex];
          var tr = new TableRow();
          AddCells(page, tr);

          trg.Rows.Add(tr);
        }

        int titleIndex = 0;
        int index = titlePageCount;
        for (; index < pages.Count; index++)
        {
          Tuple<int, string, double> page = pages[index];

          if (page.Item1 < 0)
          {
            titleIndex++;
            if (titleIndex >= titleCount)
              break;
          }

          var tr = new TableRow();
          AddCells(page, tr);

          trg.Rows.Add(tr);
        }

        // The right column continues at the heading that stopped the left loop. An existing row
        // gets a gap cell before its name/page cells. Rows beyond the left column's length get
        // three empty cells first, so the entries line up in the fourth and fifth columns.
        int trIndex = titlePageCount;
        for (; index < pages.Count; index++)
        {
          TableRow tr = null;

          if (trIndex >= trg.Rows.Count)
          {
            tr = new TableRow();
            tr.Cells.Add(CreateCell(string.Empty, 0.0));
            tr.Cells.Add(CreateCell(string.Empty, 0.0));
            tr.Cells.Add(CreateCell(string.Empty, 0.0));
            trg.Rows.Add(tr);
          }
          else
          {
            tr = trg.Rows[trIndex];
            tr.Cells.Add(CreateCell(string.Empty, 0.0));
          }

          Tuple<int, string, double> item = pages[index];
          AddCells(item, tr);

          trIndex++;
        }
      }

      RowGroups.Add(trg);
    }

    /// <summary>
    /// The row's DataContext is set to the entry text. The page cell is right-aligned and left
    /// blank for headings (-1) and missing items (0).
    /// </summary>
    private static void AddCells(Tuple<int, string, double> item, TableRow row)
    {
      row.DataContext = item.Item2;

      TableCell c1 = CreateCell(item.Item2, item.Item3);
      TableCell c2 = CreateCell(item.Item1 > 0 ? item.Item1.ToString() : null, 0.0);
      c2.TextAlignment = TextAlignment.Right;

      row.Cells.Add(c1);
      row.Cells.Add(c2);
    }

    /// <summary>
    /// The offset becomes the cell's left padding, which indents unit entries; top and bottom
    /// padding are 1.
    /// </summary>
    private static TableCell CreateCell(string text, double offset)
    {
      Paragraph p = new Paragraph(new Run(text));

      TableCell c = new TableCell(p);
      c.Padding = new Thickness(offset, 1, 0, 1);

      return c;
    }

    #endregion

    #region Public Static Fields

    public static readonly DependencyProperty ReportProperty =
      DependencyProperty.Register("Report", typeof(Report), typeof(TableOfContent), new PropertyMetadata());

    public static readonly DependencyProperty CanIgnoreMissingIntemsProperty =
      DependencyProperty.Register("CanIgnoreMissingIntems", typeof(bool), typeof(TableOfContent), new PropertyMetadata(false));

    #endregion

    #region Nested Types

    /// <summary>
    /// Sits inside the table so that the table can react to its page being connected. The table
    /// itself has no page hooks.
    /// </summary>
    private class TableOfContentPlaceHolder : ContentControl, IReportControl
    {
      #region Construction and Destruction

      public TableOfContentPlaceHolder(TableOfContent tableOfContent)
      {
        Report.AddReportControl(this);

        _tableOfContent = tableOfContent;
      }

      #endregion

      #region IReportControl Members

      public void OnFlowDocumentReady()
      {
      }

      public void OnPageConnected()
      {
        // Regenerate appends a row group, so clearing first keeps entries from being duplicated on
        // every connect. The clear also removes the placeholder row.
        _tableOfContent.RowGroups.Clear();
        _tableOfContent.Regenerate();
      }

      public void OnPageDisconnected()
      {
      }

      #endregion

      #region Private Fields

      private TableOfContent _tableOfContent;

      #endregion
    }

    #endregion
  }
}
