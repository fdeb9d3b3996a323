/*
 * Declares shared, typed metadata keys, each pairing a string name that matches its field name
 * with the type of value stored under it. The class is static and every field is readonly, so each
 * key is built once at class initialization and shared by all code that reads it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using LorsaRa.Common;

namespace LorsaRa.UI.WPF.PropertyDefinitions {
  public static class Metadata {
    /// <summary>
    /// Each of the four boolean keys passes a second constructor argument, true only for this one
    /// and false for the other three.
    /// </summary>
    public static readonly IMetadataKey<string, bool>                         DirectViewerTemplateToDataGridColumn = new StringMetadataKey<bool>( "DirectViewerTemplateToDataGridColumn", true );
    public static readonly IMetadataKey<string, bool>                         EnableSuggestions                    = new StringMetadataKey<bool>( "EnableSuggestions", false );
    public static readonly IMetadataKey<string, bool>                         ShowEditorDirectly                   = new StringMetadataKey<bool>( "ShowEditorDirectly", false );
    public static readonly IMetadataKey<string, bool>                         UseTextColumn                        = new StringMetadataKey<bool>( "UseTextColumn", false );
    /// <summary>
    /// Unlike the keys around it, this and the next key pass no second argument.
    /// </summary>
    public static readonly IMetadataKey<string, IValueConverter>              ToTextConverter                      = new StringMetadataKey<IValueConverter>( "ToTextConverter" );
    public static readonly IMetadataKey<string, DataGridLength>               PropertyTableColumnWidth             = new StringMetadataKey<DataGridLength>( "PropertyTableColumnWidth" );
    /// <summary>
    /// Properties with the same row group are shown side by side in one row.
    /// </summary>
    public static readonly IMetadataKey<string, object>                       RowGroup                             = new StringMetadataKey<object>( "RowGroup" );
    /// <summary>
    /// A star GridLength of 1 is, in WPF, one proportional share of the remaining width.
    /// </summary>
    public static readonly IMetadataKey<string, GridLength>                   RowGroupColumnWidth                  = new StringMetadataKey<GridLength>( "RowGroupColumnWidth", new GridLength( 1, GridUnitType.Star ) );
    /// <summary>
    /// Holds a function mapping a DataTemplateInput to a DataTemplate, passing null explicitly as
    /// the second argument, as the next key does too.
    /// </summary>
    public static readonly IMetadataKey<string, Func<DataTemplateInput, DataTemplate>> ViewerTemplateAllocator    = new StringMetadataKey<Func<DataTemplateInput, DataTemplate>>( "ViewerTemplateAllocator", null );
    public static readonly IMetadataKey<string, Func<DataTemplateInput, DataTemplate>> EditorTemplateAllocator    = new StringMetadataKey<Func<DataTemplateInput, DataTemplate>>( "EditorTemplateAllocator", null );
  }

}
