/*
 * Lays out each item as a block of StackHeight rows. The first row holds one cell per enabled
 * master property from ItemsProperties, followed by a chunk of the enabled stacked properties.
 * Each later row pads the master columns with empty cells and then holds the next chunk. The chunk
 * size is the stacked property count divided by StackHeight, rounded up, and the header row group
 * follows the same layout with header cells. Either list may be null but not both, and this
 * override does not use the base class's grouping or items-per-row settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.UI.WPF.PropertyDefinitions;
using LorsaRa.UI.WPF.UserSettings;

namespace LorsaRa.UI.WPF.Reports;

/// <summary>
/// Displays items on columns, where each column is a property.
/// </summary>
/// <remarks>The items are displayed on rows.</remarks>
public class ItemsStackedPropertiesTable : ItemsPropertiesTable
{
    /// <summary>
    /// These properties are displayed on a separate row above the masterproperty.
    /// They are displayed horizontally, displaying all properties on a single line.
    /// </summary>
    public IEnumerable<IProperty> ItemsStackedProperties
    {
        get => GetValue(ItemsStackedPropertiesProperty) as IEnumerable<IProperty>;
        set => SetValue(ItemsStackedPropertiesProperty, value);
    }

    /// <summary>
    /// Number of table rows each item takes up; the stacked properties are split into this many
    /// chunks. Defaults to 2.
    /// </summary>
    public int StackHeight
    {
        get => (int) GetValue(StackHeightProperty);
        set => SetValue(StackHeightProperty, value);
    }

    public static readonly DependencyProperty ItemsStackedPropertiesProperty = DependencyProperty.Register(
        "ItemsStackedProperties", typeof(IEnumerable<IProperty>), typeof(ItemsPropertiesTable));

    public static readonly DependencyProperty StackHeightProperty =
        DependencyProperty.Register("StackHeight", typeof(int), typeof(ItemsPropertiesTable), new PropertyMetadata(2));

    protected override void GenerateContent()
    {
        RemoveGeneratedRowGroups();

        IEnumerable? items = Items;
        var properties = ItemsProperties;
        var stackProperties = ItemsStackedProperties;

        // Generation stops when there are no items, or when both property lists are null or empty;
        // one empty list on its own is allowed.
        if (items.IsNullOrEmpty() || (properties.IsNullOrEmpty() && stackProperties.IsNullOrEmpty()))
        {
            return;
        }

        IList<IProperty> stackProps;
        // An IList is used as it is, and any other sequence is copied to an array for indexed
        // access. A null list stays null, which switches off the stacked part.
        if (stackProperties is IList<IProperty> list)
        {
            stackProps = list;
        }
        else
        {
            stackProps = stackProperties?.ToArray();
        }
        
        string context = UserSettings.Helper.ControlPath(this);

        int stackHeight = StackHeight;

        if (properties != null)
        {
            // Filtered with a null item, so each master property is shown for all items or for
            // none.
            properties = properties.Where(p => Common.Metadata.IsEnabled.GetValue(p.Metadata, null, context)).ToArray();
            // Add column definitions
            foreach (IProperty property in properties)
            {
                GridLength columnWidth = Reports.Metadata.PropertiesTableColumnWidth.GetValue(property.Metadata, null, context);
                Columns.Add(new TableColumn { Width = columnWidth });
            }
        }

        int maxStackRowsCountHeader = 0;
        if (stackProps != null)
        {
            stackProps = stackProps.Where(p => Common.Metadata.IsEnabled.GetValue(p.Metadata, null, context)).ToArray();
            // Rounded-up division: 5 stacked properties with StackHeight 2 give 3 columns per stacked
            // row, so the last stacked row holds fewer properties. A StackHeight of 0 throws
            // DivideByZeroException.
            maxStackRowsCountHeader = (stackProps.Count + stackHeight - 1) / stackHeight;
            // Adds one column per position in a chunk, taking each width from the stacked property
            // at that position in the first chunk. Example: a chunk size of 3 adds columns sized
            // by stacked properties 0, 1 and 2.
            for (int i = 0; i < maxStackRowsCountHeader; i++)
            {
                GridLength columnWidth = Reports.Metadata.PropertiesTableColumnWidth.GetValue(stackProps[i].Metadata, null, context);
                Columns.Add(new TableColumn { Width = columnWidth });
            }
        }

        //
        // Insert rows/groups at specific indexes, after any other debug/custom rows/groups
        //
        int nextRowGroupIndex = GetGeneratedRowsStartIndex();

        //
        // RowGroup Header
        //
        if (ShowHeaderRow)
        {
            DataTemplate headerTemplate = HeaderTemplate;

            TableRowGroup headerRowGroup = new();

            TableRow tableRow = null;
            if (properties != null)
            {
                tableRow = new TableRow();
                // Process masterproperties header
                foreach (IProperty property in properties)
                {
                    Type valueType = property.ValueType(null);

                    // Unlike the base class, no shortcut or name text is built when HeaderTemplate
                    // is null; the IProperty is passed as content in both cases.
                    tableRow.Cells.Add(
                        SetupCellWithContent(CreateCell(property.Name, property.Metadata, true, context), headerTemplate,
                            property, valueType));
                }

                headerRowGroup.Rows.Add(tableRow);
            }

            if (stackProps != null)
            {
                // Without master properties, the first stacked chunk needs a row of its own.
                if (tableRow == null)
                {
                    tableRow = new TableRow();
                    headerRowGroup.Rows.Add(tableRow);
                }

                // Builds StackHeight header rows. Row i holds the stacked properties from index
                // chunk * i to the end of that chunk or the end of the list, whichever comes
                // first.
                for (int i = 0; i < stackHeight; i++)
                {
                    if (i > 0)
                    {
                        tableRow = new TableRow();
                        headerRowGroup.Rows.Add(tableRow);
                        // Empty cells under each master column push the chunk into the stacked
                        // columns on every row after the first.
                        if (properties != null)
                        {
                            foreach (var _ in properties)
                            {
                                tableRow.Cells.Add(new TableCell());
                            }
                        }
                    }

                    // Example: 5 stacked properties with StackHeight 2 give a chunk of 3, so row 0
                    // takes indexes 0 to 2 and row 1 takes 3 and 4. The Count bound stops before
                    // index 5. With StackHeight 3, the chunk is 2, and row 2 takes only index 4.
                    for (int j = 0; j < maxStackRowsCountHeader && (maxStackRowsCountHeader * i) + j < stackProps.Count; j++)
                    {
                        var property = stackProps[(maxStackRowsCountHeader * i) + j];
                        // Stacked header cells are set up without a value type, unlike the master
                        // header cells.
                        tableRow.Cells.Add(
                            SetupCellWithContent(CreateCell(property.Name, property.Metadata, true, context), headerTemplate,
                                property));
                    }
                }
            }

            RowGroups.Insert(nextRowGroupIndex++, headerRowGroup);
        }

        //
        // RowGroup Properties
        //
        TableRowGroup propertiesRowGroup = new();

        //
        // Add the content
        //

        foreach (object item in items)
        {
            // Each item produces StackHeight rows, or a single row when there are no stacked
            // properties.
            TableRow tableRow = null;

            if (properties != null)
            {
                tableRow = new TableRow();
                foreach (var property in properties)
                {
                    MetadataCollection metadata = property.Metadata;
                    DataTemplate? valueTemplate = GetPropertyValueTemplate(metadata, item, context);
                    // The template, value, paragraph allocator and value type are all resolved
                    // before the owner check, even when the cell ends up empty.
                    object? value = PropertyDefinitions.Helper.GetPropertyValue(property, item, context, skipCalculateFormulaValue: false);

                    Func<object?, Paragraph?>? paragraphAllocator = Reports.Metadata.ParagraphAllocator.GetValue(
                        metadata, item, context);
                    Type? valueType = property.ValueType(item);

                    if (property.IsValidOwner(item))
                    {
                        tableRow.Cells.Add(
                            SetupCellWithContent(CreateCell(property.Name, metadata, false, context), valueTemplate, value,
                                valueType,
                                paragraphAllocator));
                    }
                    else
                    {
                        // A master property that does not accept the item as owner gets a bare
                        // TableCell, not one from CreateCell. A stacked property in the same case
                        // gets a CreateCell cell with no content.
                        tableRow.Cells.Add(new TableCell());
                    }
                }

                propertiesRowGroup.Rows.Add(tableRow);
            }

            if (stackProps != null)
            {
                // Without master properties, the first stacked chunk starts a fresh row for this
                // item.
                if (tableRow == null)
                {
                    tableRow = new TableRow();
                    propertiesRowGroup.Rows.Add(tableRow);
                }

                for (int i = 0; i < stackHeight; i++)
                {
                    if (i > 0)
                    {
                        tableRow = new TableRow();
                        propertiesRowGroup.Rows.Add(tableRow);
                        if (properties != null)
                        {
                            foreach (var _ in properties)
                            {
                                tableRow.Cells.Add(new TableCell());
                            }
                        }
                    }

                    // Uses the same chunk indexing as the header rows, so each value cell lines up
                    // under its header cell.
                    for (int j = 0; j < maxStackRowsCountHeader && (maxStackRowsCountHeader * i) + j < stackProps.Count; j++)
                    {
                        var property = stackProps[(maxStackRowsCountHeader * i) + j];
                        MetadataCollection metadata = property.Metadata;
                        if (property.IsValidOwner(item))
                        {
                            DataTemplate? valueTemplate = GetPropertyValueTemplate(metadata, item, context);
                            object? value = PropertyDefinitions.Helper.GetPropertyValue(property, item, context, skipCalculateFormulaValue: false);

                            Func<object?, Paragraph?>? paragraphAllocator = Reports.Metadata.ParagraphAllocator.GetValue(
                                metadata, item, context);
                            Type? valueType = property.ValueType(item);

                            tableRow.Cells.Add(
                                SetupCellWithContent(CreateCell(property.Name, metadata, false, context), valueTemplate, value, valueType,
                                    paragraphAllocator));
                        }
                        else
                        {
                            tableRow.Cells.Add(SetupCellWithContent(CreateCell(property.Name, metadata, false, context), null, null));
                        }
                    }
                }
            }
        }

        // The item rows are inserted after the header group, or at the generated-rows start index
        // when no header is shown.
        RowGroups.Insert(nextRowGroupIndex++, propertiesRowGroup);
    }
}
