/*
 * An ItemsControl that rebuilds the column definitions of the first Grid found below it, with one
 * column per IProperty in ItemsSource. Each column's width is looked up from that property's
 * metadata. The rebuild runs whenever ItemsSource changes, and again after the template is
 * applied.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF.PropertyDefinitions
{
  public class PropertiesItemsControl : ItemsControl
  {
    #region Overriden

    protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
    {
      base.OnItemsSourceChanged(oldValue, newValue);
      ConfigureGridColumnDefinitions();
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Deferring to the dispatcher lets the templated children be created before the Grid is
      // searched for.
      Dispatcher.BeginInvoke(
          () =>
          {
            ConfigureGridColumnDefinitions();
          });
    }

    #endregion

    private void ConfigureGridColumnDefinitions()
    {
      Grid? grid = LorsaRa.UI.WPF.Helper.FindChild<Grid>(this);
      if (grid == null)
        return;

      // Columns are cleared first so a null source leaves no stale columns. Items that are not
      // IProperty are skipped by OfType, so they get no column.
      grid.ColumnDefinitions.Clear();
      if (ItemsSource == null)
        return;

      var props = ItemsSource.OfType<LorsaRa.Common.PropertyDefinitions.IProperty>().ToArray();
      for (int i = 0; i < props.Length; i++)
      {
        GridLength w = Metadata.RowGroupColumnWidth[props[i].Metadata];
        grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = w });
      }
    }
  }
}
