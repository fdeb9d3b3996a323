/*
 * Builds a table of one row and one cell that shows a single property value of one item.
 * GenerateContent first clears previously generated row groups. It then reads the property's
 * metadata in the context of this control's settings path. It stops without adding rows when the
 * item or the property is missing, or when the property is disabled for that item. Otherwise it
 * gets the value template, the value and the paragraph allocator from the metadata and wraps them
 * in a single cell.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.UI.WPF.PropertyDefinitions;
using LorsaRa.UI.WPF.UserSettings;

namespace LorsaRa.UI.WPF.Reports;

/// <summary>
/// A single row table for displaying a single property from an item.
/// </summary>
public class ItemPropertyTable : PropertiesTable
{
    public object Item
    {
        get => GetValue(ItemProperty);
        set => SetValue(ItemProperty, value);
    }

    public LorsaRa.Common.PropertyDefinitions.IProperty Property
    {
        get => GetValue(PropertyProperty) as LorsaRa.Common.PropertyDefinitions.IProperty;
        set => SetValue(PropertyProperty, value);
    }

    public DataTemplate PropertyTemplate
    {
        get => GetValue(PropertyTemplateProperty) as DataTemplate;
        set => SetValue(PropertyTemplateProperty, value);
    }

    /// <summary>
    /// Through AddOwner, this class becomes an owner of the Item dependency property that
    /// ItemPropertiesTable registered, so both controls share one property identifier.
    /// </summary>
    public static readonly DependencyProperty ItemProperty =
        ItemPropertiesTable.ItemProperty.AddOwner(typeof(ItemPropertyTable));

    public static readonly DependencyProperty PropertyProperty
        = DependencyProperty.Register("Property", typeof(LorsaRa.Common.PropertyDefinitions.IProperty), typeof(ItemPropertyTable));

    public static readonly DependencyProperty PropertyTemplateProperty =
        ItemPropertiesTable.PropertyTemplateProperty.AddOwner(typeof(ItemPropertyTable));

    protected override void GenerateContent()
    {
        RemoveGeneratedRowGroups();

        object? item = Item;
        var property = Property;

        if (item is null || property is null)
        {
            return;
        }
        MetadataCollection metadata = property.Metadata;
        string context = UserSettings.Helper.ControlPath(this);

        // Unlike the multi-item tables, enablement is checked against the actual item, so the
        // result can differ from item to item.
        if (!Common.Metadata.IsEnabled.GetValue(metadata, item, context))
        {
            return;
        }

        DataTemplate propertyValueTemplate = PropertyTemplate;

        var row = new TableRow();

        TableRowGroup? propertiesRowGroup = new();

        DataTemplate? valueTemplate = GetPropertyValueTemplate(metadata, item, context);
        // Formula values are not recalculated here, while the multi-item tables pass false for
        // this flag.
        object? value = PropertyDefinitions.Helper.GetPropertyValue(property, item, context, skipCalculateFormulaValue: true);

        Func<object?, Paragraph?>? paragraphAllocator = Reports.Metadata.ParagraphAllocator.GetValue(
            metadata, item, context);

        row.Cells.Add(
            SetupCellWithContent(CreateCell(property.Name, metadata, false, context), valueTemplate, value,
                paragraphAllocator: paragraphAllocator));

        propertiesRowGroup.Rows.Add(row);
        // The group is inserted at index 0, ahead of all other row groups, not at the
        // generated-rows start index that the multi-item tables use.
        RowGroups.Insert(0, propertiesRowGroup);
    }
}
