/*
 * Lays out a collection of items as a flow-document table, with one column per enabled property
 * and one cell per item and property. GenerateContent drops earlier generated row groups and
 * filters the properties by their IsEnabled metadata. It then builds the columns, repeating them
 * when several items share a row, and inserts an optional header group followed by one group that
 * holds the item rows. When GroupDescription is set, items are bucketed by group name, and each
 * bucket is preceded by a caption row spanning the whole table. GenerateRowsFromItems and the
 * group loop hand the current partial row back and forth by reference, so that the final flush in
 * GenerateContent can add it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.UI.WPF.PropertyDefinitions;
using LorsaRa.UI.WPF.UserSettings;
using TextBlock = System.Windows.Controls.TextBlock;

namespace LorsaRa.UI.WPF.Reports;

/// <summary>
/// Displays items on columns, where each column is a property.
/// </summary>
/// <remarks>The items are displayed on rows.</remarks>
public class ItemsPropertiesTable : PropertiesTable
{
    public IEnumerable Items
    {
        get => GetValue(ItemsProperty) as IEnumerable;
        set => SetValue(ItemsProperty, value);
    }

    public IEnumerable<IProperty> ItemsProperties
    {
        get => GetValue(ItemsPropertiesProperty) as IEnumerable<IProperty>;
        set => SetValue(ItemsPropertiesProperty, value);
    }

    public DataTemplate HeaderTemplate
    {
        get => GetValue(HeaderTemplateProperty) as DataTemplate;
        set => SetValue(HeaderTemplateProperty, value);
    }

    /// <summary>
    /// Number of items placed side by side in one table row. Values of zero or less are treated as
    /// 1, and so is any value while ShowGroups is on.
    /// </summary>
    public int NumberOfItemsOnOneRow
    {
        get => (int) GetValue(NumberOfItemsOnOneRowProperty);
        set => SetValue(NumberOfItemsOnOneRowProperty, value);
    }

    /// <summary>
    /// When set, items are grouped by the name this description gives each item, and each group
    /// gets a caption row. When null, items are listed in their enumeration order.
    /// </summary>
    public GroupDescription GroupDescription
    {
        get => (GroupDescription) GetValue(GroupDescriptionProperty);
        set => SetValue(GroupDescriptionProperty, value);
    }

    public Style GroupDescriptionStyle
    {
        get => (Style) GetValue(GroupDescriptionStyleProperty);
        set => SetValue(GroupDescriptionStyleProperty, value);
    }

    public DataTemplate GroupCellTemplate
    {
        get => (DataTemplate) GetValue(GroupCellTemplateProperty);
        set => SetValue(GroupCellTemplateProperty, value);
    }

    public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items",
        typeof(IEnumerable), typeof(ItemsPropertiesTable));

    public static readonly DependencyProperty ItemsPropertiesProperty = DependencyProperty.Register(
        "ItemsProperties", typeof(IEnumerable<IProperty>), typeof(ItemsPropertiesTable));

    public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
        "HeaderTemplate", typeof(DataTemplate), typeof(ItemsPropertiesTable));

    public static readonly DependencyProperty NumberOfItemsOnOneRowProperty =
        DependencyProperty.Register("NumberOfItemsOnOneRow", typeof(int), typeof(ItemsPropertiesTable),
            new PropertyMetadata(1));

    public static readonly DependencyProperty GroupDescriptionProperty = DependencyProperty.Register(
        "GroupDescription", typeof(GroupDescription), typeof(ItemsPropertiesTable), new PropertyMetadata(null));

    public static readonly DependencyProperty GroupDescriptionStyleProperty = DependencyProperty.Register(
        "GroupDescriptionStyle", typeof(Style), typeof(ItemsPropertiesTable), new PropertyMetadata(null));

    public static readonly DependencyProperty GroupCellTemplateProperty = DependencyProperty.Register(
        "GroupCellTemplate", typeof(DataTemplate), typeof(ItemsPropertiesTable), new PropertyMetadata(null));

    protected override void GenerateContent()
    {
        RemoveGeneratedRowGroups();

        IEnumerable? items = Items;
        IEnumerable<IProperty> properties = ItemsProperties;

        // Nothing is generated for a null or empty item collection or property list, but the
        // earlier generated groups have already been removed above.
        if (items.IsNullOrEmpty() || properties.IsNullOrEmpty())
        {
            return;
        }

        string context = UserSettings.Helper.ControlPath(this);

        // Enablement is checked with a null item, so a property is shown either for every item or
        // for none, and the columns stay the same across all rows.
        var enabledProperties = properties.Where(p => Common.Metadata.IsEnabled.GetValue(p.Metadata, null, context))
            .ToArray();
        if (enabledProperties.Length == 0)
        {
            return;
        }

        // Add column definitions
        foreach (IProperty property in enabledProperties)
        {
            // Column width comes from the property metadata, again read without an item, so each
            // column has one width.
            GridLength columnWidth = Reports.Metadata.PropertiesTableColumnWidth.GetValue(property.Metadata, null, context);
            Columns.Add(new TableColumn { Width = columnWidth });
        }

        int numberOfItemsOnOneRow = NumberOfItemsOnOneRow;

        // Several items per row are switched off while ShowGroups is on, because the group caption
        // row built in GenerateHeaderRow covers only one set of property columns.
        if (numberOfItemsOnOneRow <= 0 || ShowGroups)
        {
            numberOfItemsOnOneRow = 1;
        }

        if (numberOfItemsOnOneRow > 1)
        {
            //
            // Add more columns, to take into account numberOfItemsOnOneRow
            // Notably, the width of each column is copied from the source column.
            //
            int numberOfColumnsPerItemRow = Columns.Count;

            // Example: 3 enabled properties with 2 items per row give the 3 source columns plus 3
            // copies, 6 columns in all, and column 3 takes its width from column 0.
            for (int i = 1; i < numberOfItemsOnOneRow; i++)
            {
                for (int j = 0; j < numberOfColumnsPerItemRow; j++)
                {
                    Columns.Add(new TableColumn { Width = Columns[j].Width });
                }
            }
        }

        //
        // Insert rows/groups at specific indexes, after any other debug/custom rows/groups
        //
        int nextRowGroupIndex = GetGeneratedRowsStartIndex();

        //
        // RowGroup Header
        //
        TableRow row = null;
        if (ShowHeaderRow)
        {
            // The header group goes first, and the post-increment moves the insertion point so the
            // item rows land after it.
            RowGroups.Insert(nextRowGroupIndex++,
                GenerateHeaderRow(enabledProperties, numberOfItemsOnOneRow, context));
        }

        //
        // RowGroup Properties
        //

        TableRowGroup propertiesRowGroup = new();

        if (GroupDescription is null)
        {
            GenerateRowsFromItems(items, context,
                enabledProperties, numberOfItemsOnOneRow, 
                ref row, propertiesRowGroup);
        }
        else
        {
            // Items are grouped by the name GroupDescription gives them at level 1 in the current
            // culture, with groups in order of first appearance. OfType drops null items, so a
            // null item appears in no group.
            var groups = items.OfType<object>().GroupBy(i => GroupDescription.GroupNameFromItem(i, 1, CultureInfo.CurrentCulture));
            foreach (var g in groups)
            {
                // Adds a partial row left over from the previous group, so that group's last items
                // stay above the next group's caption.
                if (row != null)
                {
                    propertiesRowGroup.Rows.Add(row);
                }

                row = new();

                // The caption cell shows the group key through GroupCellTemplate and spans every
                // column, including the repeated ones.
                TableCell groupCell = SetupCellWithContent(new TableCell{Style = GroupDescriptionStyle}, GroupCellTemplate, g.Key);
                groupCell.ColumnSpan = Columns.Count;
                row.Cells.Capacity = 1;
                row.Cells.Add(groupCell);
                propertiesRowGroup.Rows.Add(row);

                row = new TableRow();
                // A fresh non-null row is passed in, so GenerateRowsFromItems fills it directly
                // and skips its own allocation and capacity setup.
                GenerateRowsFromItems(g, context,
                    enabledProperties, numberOfItemsOnOneRow,
                    ref row, propertiesRowGroup);
            }
        }

        // Flushes the last partial row, for example the third item when there are two items per
        // row. With groups, a group's partial row is added before the next group's caption row,
        // so only the last group's partial row remains here.
        if (row != null)
        {
            propertiesRowGroup.Rows.Add(row);
        }

        // The item rows are inserted right after the header group, or at the generated-rows start
        // index when no header is shown.
        RowGroups.Insert(nextRowGroupIndex++, propertiesRowGroup);
    }

    /// <summary>
    /// Appends the cells of each item to the current row, which is carried by reference. A null row
    /// starts a new one, and a full row is added to the group and reset to null. A partial row
    /// stays in row for the caller to add.
    /// </summary>
    private void GenerateRowsFromItems(IEnumerable items, string context,
        IProperty[] properties, int numberOfItemsOnOneRow,
        ref TableRow row, TableRowGroup propertiesRowGroup)
    {
        // Counts the items in the current row starting at 1, and starts over on each call, which
        // matches the callers passing either null or an empty row.
        int itemIndex = 1;

        foreach (object item in items)
        {
            if (row is null)
            {
                row = new TableRow();
                row.Cells.Capacity = properties.Length * numberOfItemsOnOneRow;
            }

            // The tag ends up holding the last item placed in the row.
            row.Tag = item;

            foreach (var property in properties)
            {
                AddPropertyValueCell(row, item, property, context);
            }

            // If we reached the maximum cells per row, reset row to null
            // so we start a new row
            if (itemIndex++ >= numberOfItemsOnOneRow)
            {
                // Example with 2 items per row: the first item compares 1 >= 2, which is false,
                // and the count moves to 2. The second item compares 2 >= 2, which is true, so the
                // row is added here and the count goes back to 1.
                propertiesRowGroup.Rows.Add(row);
                row = null;
                itemIndex = 1;
            }
        }
    }

    /// <summary>
    /// Adds one cell for one property of an item. When the property does not accept the item as
    /// owner, a cell is still added with no template or value, so the cells after it stay under
    /// their own columns.
    /// </summary>
    private void AddPropertyValueCell(TableRow row, object item, IProperty property, string context)
    {
        MetadataCollection metadata = property.Metadata;

        if (property.IsValidOwner(item))
        {
            DataTemplate valueTemplate = GetPropertyValueTemplate(metadata, item, context);

            Func<object?, Paragraph?>? paragraphAllocator = LorsaRa.UI.WPF.Reports.Metadata.ParagraphAllocator.GetValue(
                metadata, item, context);

            // Formula values are calculated here, and the value type is resolved for this
            // particular item and passed along with the value.
            object? value = PropertyDefinitions.Helper.GetPropertyValue(property, item, context, skipCalculateFormulaValue: false);
            Type? valueType = property.ValueType(item);

            row.Cells.Add(
                SetupCellWithContent(CreateCell(property.Name, metadata, false, context), valueTemplate, value, valueType,
                    paragraphAllocator));
        }
        else
        {
            row.Cells.Add(SetupCellWithContent(CreateCell(property.Name, metadata, false, context), null, null));
        }
    }

    /// <summary>
    /// Builds the header row group: an optional row of metadata group captions, then one header
    /// cell per property, repeated for each item slot in a row.
    /// </summary>
    private TableRowGroup GenerateHeaderRow(
        IProperty[] properties, int numberOfItemsOnOneRow, string context)
    {
        TableRowGroup propertiesRowGroup = new();

        if (ShowGroups)
        {
            TableRow groupRow = new();
            object? lastMetadataGroup = null;
            bool hasGroups = false;

            foreach (var property in properties)
            {
                object metadataGroup = LorsaRa.Common.Metadata.Group[property.Metadata];

                // Neighbouring properties with the same group object share one caption cell, whose
                // ColumnSpan grows. The comparison is by reference because both sides are typed
                // object. The Count check makes the first property always open a cell, even when
                // its group is null. Example: groups A, A, null, B give cells A (span 2), null and
                // B.
                if (metadataGroup != lastMetadataGroup || groupRow.Cells.Count == 0)
                {
                    hasGroups |= metadataGroup != null;
                    groupRow.Cells.Add(CreateGroupCell(metadataGroup));
                    lastMetadataGroup = metadataGroup;
                }
                else
                {
                    groupRow.Cells.Last().ColumnSpan += 1;
                }
            }

            // The caption row is added only when at least one property has a non-null group, so a
            // table without groups gets no empty caption row.
            if (hasGroups)
            {
                propertiesRowGroup.Rows.Add(groupRow);
            }
        }

        DataTemplate headerTemplate = HeaderTemplate;

        TableRow row = new();

        row.Cells.Capacity = properties.Length * numberOfItemsOnOneRow;

        //
        // Add the columns and the header content
        //
        for (int i = 0; i < numberOfItemsOnOneRow; i++)
        {
            foreach (var property in properties)
            {
                TableCell tableCell = CreateCell(property.Name, property.Metadata, true, context);
                Type? valueType = property.ValueType(null);

                // Without a header template, the cell shows text: the property's shortcut from
                // metadata, or its name when there is no shortcut.
                if (headerTemplate is null)
                {
                    string? content = Common.PropertyDefinitions.Helper.ShortcutWithQualityFromMetadata(property, null, context) ??
                                      Common.PropertyDefinitions.Helper.NameWithQualityFromMetadata(property, null, context);
                    row.Cells.Add(SetupCellWithContent(tableCell, null, content, valueType));
                }
                else
                {
                    // With a header template, the IProperty itself is the content the template is
                    // applied to.
                    row.Cells.Add(SetupCellWithContent(tableCell, headerTemplate, property, valueType));
                }
            }
        }

        propertiesRowGroup.Rows.Add(row);

        return propertiesRowGroup;
    }

    /// <summary>
    /// Throws InvalidOperationException when any property's column width uses a different
    /// GridUnitType than the first property's, such as pixels against star units. A null or empty
    /// list passes without a check.
    /// </summary>
    protected static void ValidateTableColumnWidth(IEnumerable<IProperty> properties, string context)
    {
        if (properties.IsNullOrEmpty())
        {
            return;
        }

        var expectedColumnWidthMetric = Reports.Metadata.PropertiesTableColumnWidth.GetValue(properties.First().Metadata, null, context).GridUnitType;

        // Check if all the column width have the same "measurement" metric (point, auto , etc) 
        foreach (var property in properties.Skip(1))
        {
            var metric = Reports.Metadata.PropertiesTableColumnWidth.GetValue(property.Metadata, null, context).GridUnitType;
            if (metric != expectedColumnWidthMetric)
            {
                throw new InvalidOperationException($"Property: {property.Name} has different column width unit type: {metric.ToString()}.");
            }
        }
    }
}
