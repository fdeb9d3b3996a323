/*
 * Captures the column widths and row heights of a WPF Grid as a user setting and puts them back
 * later. Create takes a snapshot of a grid and Serialize writes the two arrays. On load, the
 * Activator first builds the object from its id, and FillProperties then restores the arrays that
 * SetupGrid applies.
 */
using LorsaRa.Common;
using LorsaRa.Common.UserSettings;
using LorsaRa.Common.XML;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF.UserSettings
{
 public class GridSettings : UserSettingsBase
 {
  private GridLength[] _columnSettings;
  private GridLength[] _rowSettings;

  private GridSettings(string id)
   : base(id)
  {
  }

  /// <summary>
  /// A grid with no column definitions stores null instead of an empty array, and the same holds
  /// for rows; Serialize then leaves that entry out.
  /// </summary>
  public static GridSettings Create(Grid grid, string id)
  {
   return new GridSettings(id)
   {
    _columnSettings = grid.ColumnDefinitions.Count > 0 ? grid.ColumnDefinitions.Select(cd => cd.Width).ToArray() : null,
    _rowSettings = grid.RowDefinitions.Count > 0 ? grid.RowDefinitions.Select(cd => cd.Height).ToArray() : null,
   };
  }

  public void SetupGrid(Grid grid)
  {
   // Stored sizes are applied only when the count still matches, so a grid that gained or lost a
   // column keeps its own widths. Rows are checked separately.
   if (_columnSettings != null && _columnSettings.Length == grid.ColumnDefinitions.Count)
   {
    for (int i = 0; i < _columnSettings.Length; ++i)
    {
     grid.ColumnDefinitions[i].Width = _columnSettings[i];
    }
   }

   if (_rowSettings != null && _rowSettings.Length == grid.RowDefinitions.Count)
   {
    for (int i = 0; i < _rowSettings.Length; ++i)
    {
     grid.RowDefinitions[i].Height = _rowSettings[i];
    }
   }
  }

  public override void Serialize(ISerializationData data)
  {
   base.Serialize(data);

   if (_columnSettings != null)
   {
    // The key comes from nameof, so renaming a field also changes the key that FillProperties
    // reads.
    data.AddArray(_columnSettings, nameof(_columnSettings));
   }

   if (_rowSettings != null)
   {
    data.AddArray(_rowSettings, nameof(_rowSettings));
   }
  }

  new public class Activator : UserSettingsBase.Activator
  {
   public override object CreateObject(IDeserializationData data)
   {
    return new GridSettings(data.GetPropertyValue<string>("Id", null));
   }

   public override void FillProperties(IDeserializationData data, object item)
   {
    base.FillProperties(data, item);
    (item as GridSettings)._columnSettings = data.GetPropertyValue<GridLength[]>(nameof(_columnSettings), null);
    (item as GridSettings)._rowSettings = data.GetPropertyValue<GridLength[]>(nameof(_rowSettings), null);
   }
  }
 }
}
