/*
 * Holds a map from column name to DataGridLength as a user setting. Serialize writes the map under
 * the key "ColumnsSize" next to the base data. The nested Activator reads the "Id" and
 * "ColumnsSize" keys back to rebuild the object.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using LorsaRa.Common.UserSettings;
using LorsaRa.Common.XML;
using LorsaRa.Common;

namespace LorsaRa.UI.WPF.UserSettings
{
 public class ColumnsSizeUserSettings : UserSettingsBase
 {
  private IDictionary<string, DataGridLength> _columnsSize;

  public ColumnsSizeUserSettings(string id, IDictionary<string, DataGridLength> columsSize)
   : base(id)
  {
   _columnsSize = columsSize;
  }

  public IDictionary<string, DataGridLength> ColumnsSize
  {
   get
   {
    return _columnsSize;
   }
  }

  public override void Serialize(ISerializationData data)
  {
   base.Serialize(data);
   data.AddDictionary(ColumnsSize, "ColumnsSize");
  }

  /// <summary>
  /// Falls back to DataGridLength.Auto when no dictionary was supplied, so callers can index
  /// without a null check.
  /// </summary>
  public DataGridLength this[string name]
  {
   get
   {
    DataGridLength result = DataGridLength.Auto;
    if (_columnsSize != null)
    {
     _columnsSize.TryGetValue(name, out result);
    }
    return result;
   }
  }

  new public class Activator : UserSettingsBase.Activator
  {
   public override object CreateObject(IDeserializationData data)
   {
    return new ColumnsSizeUserSettings((string)data.GetPropertyValue("Id"), (IDictionary<string, DataGridLength>)data.GetPropertyValue("ColumnsSize"));
   }
  }
 }
}
