/*
 * Declares six string-named keys for values stored in property metadata: cell and header cell
 * styles, column width, a report template, a paragraph allocator and a value-to-visibility
 * converter. The tables here read the column width with a null item, once per property, and read
 * the paragraph allocator per item to pass along with each cell value.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using LorsaRa.Common;

namespace LorsaRa.UI.WPF.Reports;

public static class Metadata
{
    public static readonly IMetadataKey<string, Style> PropertiesTableCellStyle = new StringMetadataKey<Style>("PropertiesTableCellStyle");
    public static readonly IMetadataKey<string, Style> PropertiesTableHeaderCellStyle = new StringMetadataKey<Style>("PropertiesTableHeaderCellStyle");

    public static readonly IMetadataKey<string, GridLength> PropertiesTableColumnWidth
        = new StringMetadataKey<GridLength>("PropertiesTableColumnWidth");

    public static readonly IMetadataKey<string, DataTemplate> ReportTemplate
        = new StringMetadataKey<DataTemplate>("ReportTemplate");

    public static readonly IMetadataKey<string, Func<object?, Paragraph?>> ParagraphAllocator
        = new StringMetadataKey<Func<object?, Paragraph?>>("ParagraphAllocator");

    public static readonly IMetadataKey<string, Func<object?, bool>> ValueToIsVisibleConverter
        = new StringMetadataKey<Func<object?, bool>>("ValueToIsVisibleConverter");
}
