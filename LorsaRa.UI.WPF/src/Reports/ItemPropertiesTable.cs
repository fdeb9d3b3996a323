/*
 * Renders one object's properties as a flow-document table of name and value cells.
 * GenerateContent drops the rows made by an earlier run and keeps properties whose metadata
 * enables them for the item and control path. It optionally sorts them, then builds the columns,
 * an optional header row and the body rows at the index from GetGeneratedRowsStartIndex. Each
 * visible property takes one value cell, plus a name cell when ShowPropertyHeaders is on, and
 * ColumnCount such pairs fill a row before another starts. PropertyNameConverter gives markup the
 * name text that the generated cells use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using UIHelper = LorsaRa.UI.WPF.PropertyDefinitions.Helper;
using CommonHelper = LorsaRa.Common.PropertyDefinitions.Helper;
using UIUserSettings = LorsaRa.UI.WPF.UserSettings.Helper;
using WPFPropertyDefinitions = LorsaRa.UI.WPF.PropertyDefinitions;

namespace LorsaRa.UI.WPF.Reports
{
    public class ItemPropertiesTable : PropertiesTable
    {
        /// <summary>
        /// Multi-binding converter expecting exactly [IProperty, ItemPropertiesTable]; any other
        /// count or type yields null. ConvertBack throws, so it is one-way only.
        /// </summary>
        public class PropertyNameConverter : IMultiValueConverter
        {
            /// <summary>
            /// Shared instance that markup can reference through x:Static.
            /// </summary>
            public static readonly PropertyNameConverter Instance = new PropertyNameConverter();
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values.Length != 2)
                    return null;

                IProperty p = values[0] as IProperty;
                ItemPropertiesTable t = values[1] as ItemPropertiesTable;

                if (p == null || t == null)
                    return null;

                return CommonHelper.NameWithMetadata(p, t.Item, UIUserSettings.ControlPath(t));
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The object whose property values are shown; GenerateContent produces nothing while it is
        /// null.
        /// </summary>
        public static readonly DependencyProperty ItemProperty =
                                                    DependencyProperty.Register("Item",
                                                    typeof(object), typeof(ItemPropertiesTable));

        /// <summary>
        /// Candidate properties; each is filtered by its IsEnabled metadata for Item before
        /// display.
        /// </summary>
        public static readonly DependencyProperty ItemPropertiesProperty =
                                                    DependencyProperty.Register("ItemProperties",
                                                    typeof(IEnumerable<IProperty>), typeof(ItemPropertiesTable));

        /// <summary>
        /// Template for the name cells of the header row; ValueHeaderTemplate does the same for the
        /// value cells. Both apply only when ShowHeaderRow and ShowPropertyHeaders are both true.
        /// </summary>
        public static readonly DependencyProperty PropertyHeaderTemplateProperty =
                                                    DependencyProperty.Register("PropertyHeaderTemplate",
                                                    typeof(DataTemplate), typeof(ItemPropertiesTable),
                                                    new PropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty ValueHeaderTemplateProperty =
                                                DependencyProperty.Register("ValueHeaderTemplate",
                                                typeof(DataTemplate), typeof(ItemPropertiesTable),
                                                new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Template for each property's name cell, given the IProperty as content; when it is null,
        /// the cell gets the plain name text instead.
        /// </summary>
        public static readonly DependencyProperty PropertyTemplateProperty =
                                                    DependencyProperty.Register("PropertyTemplate",
                                                    typeof(DataTemplate), typeof(ItemPropertiesTable),
                                                    new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Number of name/value pairs per row, default 1. With 5 visible properties and ColumnCount
        /// 2, the rows hold 2, 2 and 1 pairs.
        /// </summary>
        public static readonly DependencyProperty ColumnCountProperty =
                                                    DependencyProperty.Register("ColumnCount",
                                                    typeof(int), typeof(ItemPropertiesTable),
                                                    new PropertyMetadata(1));

        /// <summary>
        /// Share of the table width given to name columns, split across ColumnCount; value columns
        /// get the rest.
        /// </summary>
        public static readonly DependencyProperty PropertyHeaderWidthRatioProperty =
                                                    DependencyProperty.Register("PropertyHeaderWidthRatio",
                                                    typeof(double), typeof(ItemPropertiesTable),
                                                    new PropertyMetadata(0.5));

        public static readonly DependencyProperty ValueWidthProperty =
                                                    DependencyProperty.Register("ValueWidth",
                                                    typeof(GridLength), typeof(ItemPropertiesTable),
                                                    new PropertyMetadata(GridLength.Auto));

        /// <summary>
        /// When false, no name cells are made, a single default column is added and the header row
        /// is skipped.
        /// </summary>
        public static readonly DependencyProperty ShowPropertyHeadersProperty =
                                                    DependencyProperty.Register("ShowPropertyHeaders",
                                                    typeof(bool), typeof(ItemPropertiesTable),
                                                    new PropertyMetadata(true));

        /// <summary>
        /// Optional ordering; each sort uses a clone made for the current item and context.
        /// </summary>
        public static readonly DependencyProperty PropertiesComparerProperty =
                                                    DependencyProperty.Register("PropertiesComparer",
                                                    typeof(PropertiesComparer), typeof(ItemPropertiesTable),
                                                    new PropertyMetadata((PropertyChangedCallback)null));

        public object Item 
        { 
            get { return GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }
        public IEnumerable<IProperty> ItemProperties
        {
            get { return GetValue(ItemPropertiesProperty) as IEnumerable<IProperty>; }
            set { SetValue(ItemPropertiesProperty, value); }
        }
        public DataTemplate PropertyHeaderTemplate
        {
            get { return GetValue(PropertyHeaderTemplateProperty) as DataTemplate; }
            set { SetValue(PropertyHeaderTemplateProperty, value); }
        }
        public DataTemplate PropertyTemplate
        {
            get { return GetValue(PropertyTemplateProperty) as DataTemplate; }
            set { SetValue(PropertyTemplateProperty, value); }
        }
        public DataTemplate ValueHeaderTemplate
        {
            get { return GetValue(ValueHeaderTemplateProperty) as DataTemplate; }
            set { SetValue(ValueHeaderTemplateProperty, value); }
        }
        public int ColumnCount
        {
            get { return (int)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }
        public double PropertyHeaderWidthRatio
        {
            get { return (double)GetValue(PropertyHeaderWidthRatioProperty); }
            set { SetValue(PropertyHeaderWidthRatioProperty, value); }
        }

        public bool ShowPropertyHeaders
        {
            get { return (bool)GetValue(ShowPropertyHeadersProperty); }
            set { SetValue(ShowPropertyHeadersProperty, value); }
        }
        public PropertiesComparer PropertiesComparer
        {
            get { return (PropertiesComparer)GetValue(PropertiesComparerProperty); }
            set { SetValue(PropertiesComparerProperty, value); }
        }

        /// <summary>
        /// Rows are rebuilt on every call, and the old ones are removed before any early return, so
        /// an empty result still clears the table.
        /// </summary>
        protected override void GenerateContent()
        {
            RemoveGeneratedRowGroups();

            object item = Item;
            IEnumerable<IProperty> properties = ItemProperties;
            if (item == null || properties.IsNullOrEmpty())
                return;

            // The control path is the context for every metadata lookup below, so one property can
            // resolve differently in different places.
            string context = UIUserSettings.ControlPath(this);

            // Keeps only the properties enabled for this item and context; the list stays in
            // source order unless a comparer is set.
            List<IProperty> sortedProperties = properties.Where(p => Common.Metadata.IsEnabled.GetValue(p.Metadata, item, context)).ToList();
            if (sortedProperties.Count == 0)
                return;

            PropertiesComparer pc = PropertiesComparer;
            if (pc != null)
            {
                // List.Sort is not stable, so properties the comparer ranks equal may change
                // order.
                pc = pc.ShallowClone(item, context);
                sortedProperties.Sort(pc);
            }
            // Each generated group is inserted at this index and the index advanced, so the header
            // group comes before the body group.
            int nInsertPosition = GetGeneratedRowsStartIndex();

            bool bShowPropertyHeaders = ShowPropertyHeaders;
            int nColumnCount = ColumnCount;
            // Star widths are relative: ratio 0.3 with ColumnCount 3 gives each name column 0.1*
            // and each value column about 0.233*, so all names share 30% of the width.
            if (bShowPropertyHeaders)
            {
                double dRatio = PropertyHeaderWidthRatio;
                double dColRatio = 1.0 - dRatio;
                double dPropertyWidth = dRatio / nColumnCount;
                double dValueWidth = dColRatio / nColumnCount;

                for (int i = 0; i < nColumnCount; i++)
                {
                    Columns.Add(new TableColumn() { Width = new GridLength(dPropertyWidth, GridUnitType.Star) });
                    Columns.Add(new TableColumn() { Width = new GridLength(dValueWidth, GridUnitType.Star) });
                }
            }
            else
            {
                Columns.Add(new TableColumn());
            }

            // The header row mirrors the body layout, with one name header and one value header
            // per column pair; its cells get no property name or metadata.
            if (ShowHeaderRow && bShowPropertyHeaders)
            {
                //create header
                DataTemplate propertiesTemplate = PropertyHeaderTemplate;
                DataTemplate valueTemplate = ValueHeaderTemplate;

                TableRowGroup rowGroup = new TableRowGroup();
                TableRow row = new TableRow();
                row.Cells.Capacity = nColumnCount;
                for (int i = 0; i < nColumnCount; i++)
                {
                    row.Cells.Add(SetupCellWithContent(CreateCell(null, null, true,
                                        context),
                                        propertiesTemplate, null, null, null));
                    row.Cells.Add(SetupCellWithContent(CreateCell(null, null, false,
                                        context),
                                        valueTemplate, null, null, null));
                }
                rowGroup.Rows.Add(row);
                RowGroups.Insert(nInsertPosition++, rowGroup);
            }

            DataTemplate template = PropertyTemplate;
            TableRowGroup g = new TableRowGroup();
            // GroupBy keeps groups in order of first appearance in the sorted list, and properties
            // inside a group keep their sorted order.
            if (ShowGroups)
            {
                IEnumerable<IGrouping<object, IProperty>> groups = sortedProperties.GroupBy(p => WPFPropertyDefinitions.GroupMetadataDescription.GroupName(p, item, context));
                foreach (IGrouping<object, IProperty> group in groups)
                {
                    TableRow gr = new TableRow();
                    // Group title row; CreateGroupCell makes its cell span every column.
                    gr.Cells.Add(CreateGroupCell(group.Key));
                    g.Rows.Add(gr);

                    int nCurrentColumns = 0;
                    foreach (IProperty p in group)
                    {
                        Common.MetadataCollection meta = p.Metadata;
                        DataTemplate valueTemplate = GetPropertyValueTemplate(meta, item, context);
                        object value = UIHelper.GetPropertyValue(p, item, context, true, null);
                        Func<object, bool> converter = Metadata.ValueToIsVisibleConverter.GetValue(meta, Item, context);
                        // A property whose visibility converter returns false is skipped and uses
                        // no column slot; a property with no converter is always shown.
                        if (converter == null || converter(value))
                        {
                            // Each group's first pair starts a fresh row, so the title row never
                            // receives property cells.
                            if (nCurrentColumns == 0)
                                gr = new TableRow();

                            if (bShowPropertyHeaders)
                            {
                                // Without PropertyTemplate, the name cell shows the metadata-aware
                                // name text; with it, the template receives the IProperty itself.
                                if (template == null)
                                {
                                    string name = CommonHelper.NameWithMetadata(p, Item, context);
                                    gr.Cells.Add(SetupCellWithContent(CreateCell(p.Name, meta, true, context),
                                                                    null,
                                                                    name,
                                                                    null,
                                                                    null));
                                }
                                else
                                {
                                    gr.Cells.Add(SetupCellWithContent(CreateCell(p.Name, meta, true, context),
                                                                    template,
                                                                    p,
                                                                    null,
                                                                    null));
                                }
                            }
                            // The value cell takes a template chosen from metadata, plus the
                            // property's paragraph allocator, also from metadata.
                            TableCell c = SetupCellWithContent(CreateCell(p.Name, meta, false, context),
                                                               valueTemplate,
                                                               value,
                                                               null,
                                                               Metadata.ParagraphAllocator.GetValue(meta, Item, context));
                            gr.Cells.Add(c);

                            // Once ColumnCount pairs are in the row, it is committed and the next
                            // pair starts a new row.
                            if (++nCurrentColumns >= nColumnCount)
                            {
                                nCurrentColumns = 0;
                                g.Rows.Add(gr);
                            }
                        }
                    }
                    // Commits the group's last, partly filled row.
                    if (nCurrentColumns != 0)
                    {
                        g.Rows.Add(gr);
                    }
                }
            }
            else
            {
                // Same row-filling rules as the grouped branch, but with no title rows; gr stays
                // null until the first visible property.
                TableRow gr = null;
                int nCurrentColumns = 0;
                foreach (IProperty p in sortedProperties)
                {
                    Common.MetadataCollection meta = p.Metadata;
                    DataTemplate valueTemplate = GetPropertyValueTemplate(meta, item, context);
                    object value = UIHelper.GetPropertyValue(p, item, context, true, null);
                    Func<object, bool> converter = Metadata.ValueToIsVisibleConverter.GetValue(meta, Item, context);
                    if (converter == null || converter(value))
                    {
                        if (nCurrentColumns == 0)
                        {
                            gr = new TableRow();
                            gr.Cells.Capacity = nColumnCount;
                        }

                        if (bShowPropertyHeaders)
                        {
                            if (template == null)
                            {
                                string name = CommonHelper.NameWithMetadata(p, Item, context);
                                gr.Cells.Add(SetupCellWithContent(CreateCell(p.Name, meta, true, context),
                                                                null,
                                                                name,
                                                                null,
                                                                null));
                            }
                            else
                            {
                                gr.Cells.Add(SetupCellWithContent(CreateCell(p.Name, meta, true, context),
                                                                template,
                                                                p,
                                                                null,
                                                                null));
                            }
                        }
                        gr.Cells.Add(SetupCellWithContent(CreateCell(p.Name, meta, false, context),
                                                           valueTemplate,
                                                           value,
                                                           null,
                                                           Metadata.ParagraphAllocator.GetValue(meta, Item, context)));

                        if (++nCurrentColumns >= nColumnCount)
                        {
                            nCurrentColumns = 0;
                            g.Rows.Add(gr);
                        }
                    }
                }
                // Commits the trailing partial row, such as the single pair left when 5 properties
                // fill rows of 2.
                if (nCurrentColumns != 0)
                {
                    g.Rows.Add(gr);
                }
            }
            // The body group is inserted even when no property passed the visibility check; it
            // then has no rows, or only group title rows.
            RowGroups.Insert(nInsertPosition++, g);
        }

        /// <summary>
        /// Spans all columns defined at call time, so the span follows ColumnCount and
        /// ShowPropertyHeaders; GenerateContent calls this only after adding the columns.
        /// </summary>
        protected override TableCell CreateGroupCell(object group)
        {
            TableCell c = base.CreateGroupCell(group);
            c.ColumnSpan = Columns.Count;
            return c;
        }
    }
}
