/*
 * Turns property definitions and their metadata into WPF DataGrid columns, cell templates, sorted
 * and grouped collection views and display text. Nearly every choice is made by metadata lookups
 * scoped by owner type and context. ToDataGridColumns wraps a property sequence in a translating
 * collection whose TranslateItem calls ToDataGridColumn for each property. That method picks a
 * template column or a text column, and takes cell templates from allocator factories stored in
 * metadata or from a PropertyControl fallback. FormatPropertyValue applies a value converter,
 * quality conversion, a to-text converter and a number format, in that order. The up-down and
 * viewer factories build numeric editors and viewers from the same metadata, and the static
 * converters expose names, metadata and conditions to bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel;
using W = System.Windows.Controls;
using C = LorsaRa.Common;
using P = LorsaRa.Common.PropertyDefinitions;
using M = LorsaRa.Common.MVVM;
using U = LorsaRa.UI.WPF;
using S = LorsaRa.Common.Qualities;
using F = System.Diagnostics;
using A = LorsaRa.Common.WPF;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.UI.WPF.MVVM;
using LorsaRa.UI.WPF;

namespace LorsaRa.UI.WPF.PropertyDefinitions
{
    /// <summary>
    /// Extension methods, template factories and binding converters for showing and editing
    /// IProperty values in WPF grids and controls.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Every column gets a PropertyColumnHeader header template, and its Header holds the
        /// property itself, which UpdateColumnsOrder relies on to match columns by name. A template
        /// column is built when the UseTextColumn metadata is false, or when the column is editable
        /// and the editor is shown directly. Otherwise a DataGridTextColumn is built. For example,
        /// UseTextColumn true on an editable column with ShowEditorDirectly true still gives a
        /// template column, but the same setup on a read-only column gives a text column.
        /// </summary>
        public static DataGridColumn ToDataGridColumn(this C.PropertyDefinitions.IProperty property, bool isReadOnly, bool showConditionEditor, string context, Type ownerType, bool forceShowEditorDirectly)
        {
            C.ValidationHelper.ValidateNonNullArgument(property, nameof(property));

            var path = property.Path;
            var name = C.PropertyDefinitions.Helper.NameWithMetadata(property, ownerType, context);

            var propertyHeaderTemplate = new DataTemplate
            {
                VisualTree = new FrameworkElementFactory(typeof(PropertyColumnHeader)),
            };
            propertyHeaderTemplate.VisualTree.SetValue(PropertyColumnHeader.PropertyProperty, property);
            propertyHeaderTemplate.VisualTree.SetValue(PropertyColumnHeader.ContextProperty, context);
            propertyHeaderTemplate.VisualTree.SetValue(PropertyColumnHeader.OwnerTypeProperty, ownerType);
            propertyHeaderTemplate.VisualTree.SetValue(PropertyColumnHeader.ShowPropertyConditionEditorProperty, showConditionEditor);

            var pm = property.Metadata;
            var width = Metadata.PropertyTableColumnWidth.GetValueForType(pm, ownerType, context);
            var forceTextColumn = Metadata.UseTextColumn.GetValueForType(pm, ownerType, context);
            // The caller's flag can only switch direct editing on; when it is false, the
            // ShowEditorDirectly metadata decides.
            var displayEditorDirectly = forceShowEditorDirectly || Metadata.ShowEditorDirectly.GetValueForType(pm, ownerType, context);
            var sortPath = GetSortPath(context, ownerType, path, pm);

            DataGridColumn column = null;

            if (!isReadOnly)
            {
                // The metadata value is nullable and null leaves the argument unchanged. The OR
                // lets metadata make an editable column read-only, but never the reverse, and a
                // caller passing true skips the lookup entirely.
                bool? propIsReadOnly = C.Metadata.IsReadOnly.GetValueForType(pm, ownerType, context);
                if (propIsReadOnly.HasValue)
                {
                    isReadOnly |= propIsReadOnly.Value;
                }
            }

            if (forceTextColumn == false || (isReadOnly == false && displayEditorDirectly))
            {
                var toTextConverter = A.Metadata.ValueConverter.GetValueForType(pm, ownerType, context);

                DataTemplate propertyCellTemplate = null;
                DataTemplate propertyCellEditorTemplate = null;

                if (isReadOnly == false)
                {
                    // Only editable columns get an editing template, so read-only template columns
                    // keep a null CellEditingTemplate and never switch to an editor.
                    propertyCellEditorTemplate = CreatePropertyControlEditorTemplate(property, ownerType, context);
                }

                if (isReadOnly == false && displayEditorDirectly)
                {
                    // The same template serves as display and editing template, so the editor is
                    // visible in every cell without entering edit mode.
                    propertyCellTemplate = propertyCellEditorTemplate;
                }
                else
                {
                    // With this flag set, the metadata viewer template is hosted in a
                    // ContentPresenter whose content binds to the row's Item plus the property
                    // path, found through the nearest DataGridRow ancestor. Read-only columns bind
                    // OneTime, so later changes to the value do not refresh the cell; editable
                    // ones bind OneWay.
                    if (Metadata.DirectViewerTemplateToDataGridColumn.GetValueForType(pm, ownerType, context))
                    {
                        var viewerTemplate = A.Metadata.ViewerTemplate.GetValueForType(pm, ownerType, context);
                        if (viewerTemplate != null)
                        {
                            propertyCellTemplate =
                                U.Helper.CreateTemplate<ContentPresenter>(ContentPresenter.ContentProperty,
                                    new Binding("Item." + property.Path) { Mode = (isReadOnly) ? BindingMode.OneTime : BindingMode.OneWay, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1) });
                            propertyCellTemplate.VisualTree.SetValue(ContentPresenter.MarginProperty, new Thickness(2, 0, 2, 0));
                            propertyCellTemplate.VisualTree.SetValue(ContentPresenter.ContentTemplateProperty, viewerTemplate);
                        }
                    }

                    // This is reached when the direct-viewer flag is off or no ViewerTemplate
                    // metadata exists.
                    if (propertyCellTemplate == null)
                    {
                        propertyCellTemplate = CreatePropertyControlViewerTemplate(property, ownerType, context);
                    }
                }


                // Sorting is allowed only where the IsSortable metadata says so; the member path
                // comes from GetSortPath. This column type has no IsReadOnly setting, so read-only
                // behaviour rests on its null editing template.
                column = new DataGridTemplateColumn
                {
                    Header = property,
                    HeaderTemplate = propertyHeaderTemplate,
                    CellTemplate = propertyCellTemplate,
                    CellEditingTemplate = propertyCellEditorTemplate,
                    CanUserSort = C.Metadata.IsSortable.GetValueForType(pm, ownerType, context),
                    SortMemberPath = sortPath,
                    Width = width,
                };
            }
            else
            {
                // A binding supplied through ValueBinding metadata is used as is; a binding is
                // built here only when that metadata is null.
                var valueBinding = A.Metadata.ValueBinding.GetValueForType(pm, ownerType, context);
                if (C.TypeHelper.IsNull(valueBinding))
                {
                    var numberFormat = C.Metadata.NumberFormat.GetValueForType(pm, ownerType, context);
                    IValueConverter toTextConverter = null;
                    object parameter = null;
                    // With no path, the binding targets the whole row item, and
                    // PropertyValueConverter receives the property itself as converter parameter.
                    if (string.IsNullOrEmpty(path))
                    {
                        toTextConverter = A.Helper.PropertyValueConverter.Instance;
                        parameter = property;
                    }
                    else
                    {
                        toTextConverter = Metadata.ToTextConverter.GetValueForType(pm, ownerType, context);
                    }

                    // Null values show as an empty string. Read-only columns bind OneTime. A
                    // path-less binding stays OneWay because WPF rejects TwoWay bindings without a
                    // Path. Every other binding is TwoWay so edits are written back.
                    valueBinding = new Binding(path)
                    {
                        Converter = toTextConverter,
                        ConverterParameter = parameter,
                        TargetNullValue = string.Empty,
                        StringFormat = numberFormat,
                        Mode = isReadOnly ? BindingMode.OneTime : (string.IsNullOrEmpty(path) ? BindingMode.OneWay : BindingMode.TwoWay),
                    };
                }

                column = new DataGridTextColumn
                {
                    Header = property,
                    HeaderTemplate = propertyHeaderTemplate,
                    Binding = valueBinding,
                    CanUserSort = C.Metadata.IsSortable.GetValueForType(pm, ownerType, context),
                    SortMemberPath = sortPath,
                    IsReadOnly = isReadOnly,
                    Width = width,
                };
            }

            return column;
        }

        /// <summary>
        /// Gives each column whose header property name appears in propertyNamesOrder the index of
        /// that name, clamped to the column count. Names with no column still use up their index,
        /// and unmatched columns follow the highest index assigned. Example with columns A, B, C (c
        /// = 3) and order ["C", "X", "A"]: C gets 0, X matches nothing, A gets 2, so
        /// maxDisplayIndex is 2; B then gets min(3, 2) = 2.
        /// </summary>
        public static void UpdateColumnsOrder(this IList<DataGridColumn> columns, string[] propertyNamesOrder)
        {
            C.ValidationHelper.ValidateNonNullArgument(columns, nameof(columns));

            // An empty column list or an empty or null order leaves every DisplayIndex unchanged.
            var c = columns.Count;
            if (c == 0)
            {
                return;
            }

            if (propertyNamesOrder == null || propertyNamesOrder.Length == 0)
            {
                return;
            }

            // Working copy: matched columns are removed from it, so what remains afterwards is the
            // set of columns not named in the order. The caller's list is not modified.
            var rest = columns.ToList();

            // Scans backwards so RemoveAt does not shift entries not yet visited. With duplicate
            // names, the last matching column is taken first. A column whose header is not an
            // IProperty has a null name and matches only a null entry in the order.
            DataGridColumn GetUnprocessedColumn(string propertyName)
            {
                for (var i = rest.Count - 1; i >= 0; i--)
                {
                    var column = rest[i];
                    var property = column.Header as IProperty;
                    var name = property?.Name;
                    if (String.Equals(propertyName, name))
                    {
                        rest.RemoveAt(i);
                        return column;
                    }
                }
                return null;
            }


            var maxDisplayIndex = 0;
            for (var i = 0; i < propertyNamesOrder.Length; i++)
            {
                var column = GetUnprocessedColumn(propertyNamesOrder[i]);
                if (column != null)
                {
                    var displayIndex = Math.Max(i, 0);
                    // Keeps the index below the column count, so an order array longer than the
                    // column list cannot produce an out-of-range DisplayIndex.
                    displayIndex = Math.Min(displayIndex, c - 1);
                    column.DisplayIndex = displayIndex;

                    maxDisplayIndex = Math.Max(displayIndex, maxDisplayIndex);
                }
            }

            // Leftover columns keep their relative list order and take consecutive indexes after
            // the highest one assigned, all capped at c - 1.
            if (rest.Count > 0)
            {
                foreach (var column in rest)
                {
                    maxDisplayIndex++;
                    maxDisplayIndex = Math.Max(maxDisplayIndex, 0);
                    maxDisplayIndex = Math.Min(maxDisplayIndex, c - 1);
                    column.DisplayIndex = maxDisplayIndex;
                }
            }
        }

        /// <summary>
        /// A factory stored in ViewerTemplateAllocator metadata takes precedence. Otherwise a
        /// read-only PropertyControl is built, showing this property of the cell's data context,
        /// which it reads once, with a 2-pixel horizontal margin.
        /// </summary>
        private static DataTemplate CreatePropertyControlViewerTemplate(IProperty property, Type ownerType, string context)
        {
            var createCellTemplateFunc = Metadata.ViewerTemplateAllocator.GetValueForType(property.Metadata, ownerType, context);
            if (createCellTemplateFunc != null)
            {
                return createCellTemplateFunc(new DataTemplateInput(property, null, context, false, true));
            }

            var fef = new FrameworkElementFactory(typeof(PropertyControl));
            // A Binding with no path binds to the DataContext itself, which is the row item inside
            // a grid cell.
            fef.SetBinding(PropertyControl.ItemProperty, new Binding() { Mode = BindingMode.OneTime });
            fef.SetValue(ValueControl.IsReadOnlyProperty, true);
            fef.SetValue(PropertyControl.PropertyProperty, property);
            fef.SetValue(ContentPresenter.MarginProperty, new Thickness(2, 0, 2, 0));

            return new DataTemplate() { VisualTree = fef };
        }

        /// <summary>
        /// Mirrors CreatePropertyControlViewerTemplate for editing: EditorTemplateAllocator
        /// metadata, which SetupDirectEditor can fill, wins. The fallback PropertyControl is
        /// editable, uses the binding's default mode and has no margin.
        /// </summary>
        private static DataTemplate CreatePropertyControlEditorTemplate(IProperty property, Type ownerType, string context)
        {
            var createCellEditorTemplateFunc = Metadata.EditorTemplateAllocator.GetValueForType(property.Metadata, ownerType, context);
            if (createCellEditorTemplateFunc != null)
            {
                return createCellEditorTemplateFunc(new DataTemplateInput(property, null, context, false, true));
            }

            var fef = new FrameworkElementFactory(typeof(PropertyControl));
            fef.SetBinding(PropertyControl.ItemProperty, new Binding());
            fef.SetValue(ValueControl.IsReadOnlyProperty, false);
            fef.SetValue(PropertyControl.PropertyProperty, property);

            return new DataTemplate() { VisualTree = fef };
        }

        /// <summary>
        /// A SortPath in metadata is taken relative to the property path. For example, path "Size"
        /// and SortPath "Value" give "Size.Value". Without SortPath the property path is used, and
        /// with a SortPath but a null path the SortPath is used alone.
        /// </summary>
        private static string GetSortPath(string context, Type ownerType, string path, C.MetadataCollection metadata)
        {
            var sortPath = C.Metadata.SortPath.GetValueForType(metadata, ownerType, context);
            if (sortPath != null && path != null)
            {
                sortPath = path + '.' + sortPath;
            }
            else if (sortPath == null)
            {
                sortPath = path;
            }

            return sortPath;
        }

        /// <summary>
        /// Returns null for a null sequence. Otherwise it returns a column collection that
        /// translates each property through ToDataGridColumn with the same flags.
        /// </summary>
        public static IList<DataGridColumn> ToDataGridColumns(this IEnumerable<IProperty> properties, bool isReadOnly, bool showConditionEditor, string context, Type itemsType, bool showEditorDirectly)
        {
            if (properties == null)
            {
                return null;
            }

            return new PropertyToDataGridColumnCollection(properties, isReadOnly, showConditionEditor, context, itemsType, showEditorDirectly);
        }

        /// <summary>
        /// Builds the default collection view over the properties, with optional IsEnabled
        /// filtering, sorting and grouping. GetDefaultView returns the same view for the same
        /// source instance, so without filtering the sort and group settings apply to the view
        /// shared by every binding to that sequence. Filtering builds a new array, so each such
        /// call gets a fresh view.
        /// </summary>
        public static ICollectionView CreateView(this IEnumerable<IProperty> properties, P.PropertiesComparer comparer, object owner, string context, bool useDefaultComparer = false, bool useGroups = true, bool useRowGroups = false, bool filterOutDisabledProperties = true)
        {
            if (properties == null)
            {
                return null;
            }

            if (filterOutDisabledProperties)
            {
                // IsEnabled is evaluated against the value that owns each property, as resolved
                // from owner, so sub-properties are judged by their parent value.
                properties = properties.Where(p => C.Metadata.IsEnabled.GetValue(p.Metadata, P.Helper.GetSubPropertyParentValue(owner, p), context)).ToArray();
            }

            var view = CollectionViewSource.GetDefaultView(properties);
            var listCollectionView = view as ListCollectionView;

            // DeferRefresh holds back recomputation until disposal, so the sort and grouping below
            // are applied in a single refresh.
            using (listCollectionView.DeferRefresh())
            {
                // Clearing first keeps repeated calls on a shared default view from stacking group
                // descriptions.
                listCollectionView.GroupDescriptions.Clear();
                
                if (useGroups)
                {
                    // With grouping, the comparer is cloned with this owner and context, or the
                    // group-name comparer is used when requested. Without grouping, a given
                    // comparer is assigned as is, without cloning.
                    if (comparer != null)
                    {
                        listCollectionView.CustomSort = comparer.ShallowClone(owner, context);
                    }
                    else if (useDefaultComparer)
                    {
                        listCollectionView.CustomSort = C.PropertyDefinitions.Helper.GroupNameComparer;
                    }
                    listCollectionView.GroupDescriptions.Add(new GroupMetadataDescription(owner, context));
                }
                else if (C.TypeHelper.IsNull(comparer) == false)
                {
                    listCollectionView.CustomSort = comparer;
                }

                if (useRowGroups)
                {
                    // Added after the group description when both are enabled, so row groups form
                    // a second grouping level beneath it.
                    listCollectionView.GroupDescriptions.Add(new RowGroupMetadataDescription(owner, context));
                }
            }
            
            return view;
        }

        /// <summary>
        /// Only IFormattable values with a NumberFormat in metadata are formatted, and the result
        /// is whatever FormatWithRounding returns. Any other value is returned unchanged.
        /// </summary>
        public static object FormatValue(object value, C.MetadataCollection metadata, object item, string context = null, CultureInfo culture = null)
        {
            if (value is IFormattable formattable)
            {
                var format = C.Metadata.NumberFormat.GetValue(metadata, item, context);
                if (format != null)
                {
                    value = C.Helper.FormatWithRounding(formattable, format, culture);
                }
            }

            return value;
        }

        /// <summary>
        /// A to-text converter in metadata takes precedence, and its output is returned without
        /// applying NumberFormat.
        /// </summary>
        public static object FormatValueWithToTextConverter(object value, C.MetadataCollection metadata, object item, string context)
        {
            var toTextConverter = Metadata.ToTextConverter.GetValue(metadata, item, context);
            if (toTextConverter != null)
            {
                return toTextConverter.Convert(value, typeof(string), null, CultureInfo.CurrentCulture);
            }

            return FormatValue(value, metadata, item, context, CultureInfo.CurrentCulture);
        }

        /// <remarks>The framework's properties compute no formula values, so <paramref name="skipCalculateFormulaValue"/> changes nothing.</remarks>
        public static object GetPropertyValue(this C.PropertyDefinitions.IProperty property, object item, string context = null, bool appendQualityShortcut = true, CultureInfo culture = null, bool skipCalculateFormulaValue = false)
        {
            // Reads the raw value through the property's indexer with a null second argument, then
            // formats it.
            return FormatPropertyValue(property[item, null], property, item, context, appendQualityShortcut, culture);
        }

        /// <summary>
        /// Steps run in a fixed order. An optional value converter comes first. A double is then
        /// converted from the property's quality to its display quality when both exist, and the
        /// display quality is used from then on. A to-text converter follows, and finally the
        /// quality shortcut or the number format. For example, a converted double with
        /// appendQualityShortcut true and a NumberFormat returns the formatted number, a space and
        /// the display quality's shortcut.
        /// </summary>
        public static object FormatPropertyValue(object value, C.PropertyDefinitions.IProperty property, object item, string context, bool appendQualityShortcut, CultureInfo culture = null)
        {
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }
            
            var metadata = property.Metadata;

            var valueConverter = A.Metadata.ValueConverter.GetValue(metadata, item, context);
            if (valueConverter != null)
            {
                // Converters get a null target type and parameter here, so they must not depend on
                // either.
                value = valueConverter.Convert(value, null, null, culture);
            }

            S.IQuality quality, displayQuality;
            C.Helper.GetQualityAndDisplayQuality(metadata, item, context, out quality, out displayQuality);

            if (value is double && quality != null && displayQuality != null)
            {
                var doubleValue = (double)value;
                value = S.Helper.Convert<double>(doubleValue, quality, displayQuality);
                quality = displayQuality;
            }

            var toTextConverter = Metadata.ToTextConverter.GetValue(metadata, item, context);
            if (toTextConverter != null)
            {
                value = toTextConverter.Convert(value, null, null, culture);
            }

            if (quality != null)
            {
                // A string, including one produced by the to-text converter, gets the shortcut
                // appended but is never number-formatted, even when appendQualityShortcut is
                // false.
                if (value is string str)
                {
                    if (appendQualityShortcut)
                    {
                        return $"{value} {S.Helper.FormatQualityShortcut(quality.Shortcut)}";
                    }
                    return value;
                }
                // A double without appendQualityShortcut falls through to FormatValue below;
                // values of other types skip the shortcut entirely.
                if (value is double dVal)
                {
                    if (appendQualityShortcut)
                    {
                        var format = C.Metadata.NumberFormat.GetValue(metadata, item, context);
                        if (format != null)
                        {
                            return dVal.ToString(format, culture) + " " + S.Helper.FormatQualityShortcut(quality.Shortcut);
                        }

                        return dVal.ToString(culture) + " " + S.Helper.FormatQualityShortcut(quality.Shortcut);
                    }
                }
            }

            return FormatValue(value, metadata, item, context, culture);
        }

        /// <summary>
        /// The step comes from StepChange metadata. If that is NaN, it comes from the quality's
        /// default step, and if still NaN it becomes 0. Any non-NaN step is converted from the
        /// quality to the display quality. A quality that is not an IQuality&lt;double&gt; reaches
        /// GetStepChange and ConvertStep as null.
        /// </summary>
        public static DataTemplate CreateUpDownDoubleEditorTemplate(DataTemplateInput input, bool handlesEnter = true)
        {
            var metadata = input.Property.Metadata;
            var numberFormat = C.Metadata.NumberFormat.GetValue(metadata, input.Owner, input.Context);
            var propertyStep = C.Metadata.StepChange.GetValue(metadata, input.Owner, input.Context);

            S.IQuality quality, displayQuality;
            C.Helper.GetQualityAndDisplayQuality(metadata, input.Owner, input.Context, out quality, out displayQuality);

            if (double.IsNaN(propertyStep) && quality != null)
            {
                propertyStep = UpDownDoubleViewModel.GetStepChange(quality as S.IQuality<double>);
            }

            if (double.IsNaN(propertyStep))
            {
                propertyStep = 0;
            }
            else
            {
                propertyStep = UpDownViewModel<double>.ConvertStep(quality as S.IQuality<double>, displayQuality as S.IQuality<double>, propertyStep);
            }

            DataTemplate dataTemplate = null;
            Binding binding = null;

            // The quality-aware viewer template is built only when the input asks for quality and
            // one exists; otherwise the host gets a null template.
            if (input.ShowQuality && quality != null)
            {
                dataTemplate = U.Helper.CreateTemplate<QualifiedValueViewer>(QualifiedValueViewer.ValueProperty, new Binding() { Mode = BindingMode.OneWay });
                dataTemplate.VisualTree.SetValue(QualifiedValueViewer.QualityProperty, displayQuality ?? quality);
            }

            IValueConverter converter = null;
            // Values are converted between stored and display quality whenever a display quality
            // is set.
            if (displayQuality != null)
            {
                converter = new A.Converters.QualifiedValueConverter(quality, displayQuality);
            }

            var path = input.GetBindingPath();
            // Without a binding path the editor uses an assigning binding, and no metadata
            // validation rule is attached; rules apply only to path bindings.
            if (string.IsNullOrEmpty(path))
            {
                binding = ValueControl.CreateAssigningEditorBinding(null, converter);
            }
            else
            {
                binding = new Binding(path) { Mode = BindingMode.TwoWay, Converter = converter };
                var validationRule = A.Metadata.ValidationRule.GetValue(metadata, input.Owner, input.Context);
                if (validationRule != null)
                {
                    binding.ValidationRules.Add(validationRule);
                }
            }

            // The factory runs for each hosted value and creates a new view model that captures
            // the step, number format and Enter handling resolved above.
            return U.MVVM.Helper.CreateViewHostTemplate<double>(
                dataTemplate,
                binding,
                (host, v) =>
                {
                    return new UpDownDoubleViewModel() { HandlesEnter = handlesEnter, Model = v, Step = propertyStep, StringFormat = numberFormat };
                });
        }

        /// <summary>
        /// Builds a read-only view of a double. When a quality-to-display converter and a to-text
        /// converter both exist, they are chained in that order. When only one exists, it is used
        /// alone. A quality-aware input shows a QualifiedValueViewer bound to the whole data
        /// context. Otherwise a right-aligned TextBlock shows the path value, and WPF applies
        /// StringFormat after the converter.
        /// </summary>
        public static DataTemplate CreateDoubleViewerTemplate(DataTemplateInput input)
        {
            var metadata = input.Property.Metadata;
            var numberFormat = C.Metadata.NumberFormat.GetValue(metadata, input.Owner, input.Context);

            S.IQuality quality, displayQuality;
            C.Helper.GetQualityAndDisplayQuality(metadata, input.Owner, input.Context, out quality, out displayQuality);

            IValueConverter qualityConverter = null;
            if (displayQuality != null && quality != null)
            {
                qualityConverter = new A.Converters.QualifiedValueConverter(quality, displayQuality);
            }
            var toTextConverter = Metadata.ToTextConverter.GetValue(metadata, input.Owner, input.Context);
            if (qualityConverter != null && toTextConverter != null)
            {
                qualityConverter = new SequentialConverter(new IValueConverter[] { qualityConverter, toTextConverter });
            }
            else if (qualityConverter == null)
            {
                qualityConverter = toTextConverter;
            }

            if (input.ShowQuality && quality != null)
            {
                var dataTemplate = U.Helper.CreateTemplate<QualifiedValueViewer>(QualifiedValueViewer.ValueProperty, new Binding() { Mode = BindingMode.OneWay, Converter = qualityConverter });
                dataTemplate.VisualTree.SetValue(QualifiedValueViewer.QualityProperty, displayQuality ?? quality);
                dataTemplate.VisualTree.SetValue(QualifiedValueViewer.StringFormatProperty, numberFormat);
                return dataTemplate;
            }

            var path = input.GetBindingPath();

            var textTemplate = U.Helper.CreateTemplate<TextBlock>(TextBlock.TextProperty, new Binding(path) { StringFormat = numberFormat, Mode = BindingMode.OneWay, Converter = qualityConverter });
            textTemplate.VisualTree.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            return textTemplate;
        }

        /// <summary>
        /// Integer version of the up-down editor. Unlike the double editor, a NaN step is never
        /// filled from the quality and simply becomes 0. The step is converted with double
        /// qualities and then rounded by Convert.ToInt32, which rounds halves to even, so 2.5
        /// becomes 2 and 3.5 becomes 4.
        /// </summary>
        public static DataTemplate CreateUpDownIntEditorTemplate(DataTemplateInput input)
        {
            var metadata = input.Property.Metadata;
            var numberFormat = C.Metadata.NumberFormat.GetValue(metadata, input.Owner, input.Context);
            var propertyStep = C.Metadata.StepChange.GetValue(metadata, input.Owner, input.Context);

            S.IQuality quality, displayQuality;
            C.Helper.GetQualityAndDisplayQuality(metadata, input.Owner, input.Context, out quality, out displayQuality);

            if (double.IsNaN(propertyStep))
            {
                propertyStep = 0;
            }
            else
            {
                propertyStep = UpDownViewModel<double>.ConvertStep(quality as S.IQuality<double>, displayQuality as S.IQuality<double>, propertyStep);
            }

            DataTemplate dataTemplate = null;
            Binding binding = null;

            if (input.ShowQuality && quality != null)
            {
                dataTemplate = U.Helper.CreateTemplate<QualifiedValueViewer>(QualifiedValueViewer.ValueProperty, new Binding() { Mode = BindingMode.OneWay });
                dataTemplate.VisualTree.SetValue(QualifiedValueViewer.QualityProperty, displayQuality ?? quality);
            }

            IValueConverter converter = null;
            if (displayQuality != null)
            {
                converter = new A.Converters.QualifiedValueConverter(quality, displayQuality);
            }

            var path = input.GetBindingPath();
            if (string.IsNullOrEmpty(path))
            {
                binding = ValueControl.CreateAssigningEditorBinding(null, converter);
            }
            else
            {
                binding = new Binding(path) { Mode = BindingMode.TwoWay, Converter = converter };
                var validationRule = A.Metadata.ValidationRule.GetValue(metadata, input.Owner, input.Context);
                if (validationRule != null)
                {
                    binding.ValidationRules.Add(validationRule);
                }
            }

            return U.MVVM.Helper.CreateViewHostTemplate<int>(
                dataTemplate,
                binding,
                (host, v) =>
                {
                    return new UpDownIntViewModel() { StringFormat = numberFormat, Model = v, Step = Convert.ToInt32(propertyStep) };
                });
        }

        /// <summary>
        /// For each property whose value type has a registered editor factory, the factory is
        /// written into that property's EditorTemplateAllocator metadata, changing its metadata in
        /// place. CreatePropertyControlEditorTemplate then uses the factory instead of a
        /// PropertyControl. Properties of other types are left as they are.
        /// </summary>
        public static void SetupDirectEditor(IList<IProperty> properties)
        {
            foreach (var p in properties)
            {
                var type = p.ValueTypeSafe(null);
                Func<DataTemplateInput, DataTemplate> factory;
                if (PropertyControl.PropertyEditorTemplateFactories.TryGetValue(type, out factory))
                {
                    Metadata.EditorTemplateAllocator[p.Metadata] = factory;
                }
            }
        }

        /// <summary>
        /// The first value is the property. When exactly two values arrive, the runtime type of the
        /// second replaces the converter parameter as owner type; otherwise the parameter is used
        /// if it is a Type. A null or empty value array, or a non-property first value, gives null.
        /// </summary>
        public static readonly A.Converters.DelegateMultiConverter PropertyNameConverter = new(new Func<object[], object, object>((v, p) =>
        {
            if (C.Collections.Helper.IsNullOrEmpty<object>(v))
            {
                return null;
            }
            var ownerType = p as Type;

            var property = v[0] as IProperty;
            if (v.Length == 2)
            {
                ownerType = v[1]?.GetType();
            }

            if (property != null)
            {
                return property.NameWithMetadata(ownerType);
            }

            return null;
        }));

        /// <summary>
        /// Gives the property's name with its quality, resolved without owner or context; any other
        /// input gives null.
        /// </summary>
        public static readonly A.Converters.DelegateConverter PropertyNameWithQualityConverter = new(p =>
        {
            if (p is not IProperty)
            {
                return null;
            }

            return (p as IProperty).NameWithQualityFromMetadata(null, null);
        });


        /// <summary>
        /// Expects at least three values: the item, the property and an element. The element's
        /// absolute control path becomes the context, and names are resolved against the value that
        /// owns the property within the item.
        /// </summary>
        public static readonly A.Converters.DelegateMultiConverter ItemPropertyNameConverter = new(
            items =>
            {
                var property = items[1] as IProperty;
                var context = items[2] is DependencyObject ? U.UserSettings.Helper.GetAbsoluteControlPath(items[2] as DependencyObject) : null;

                if (property == null)
                {
                    return null;
                }

                return property.NameWithMetadata(P.Helper.GetSubPropertyParentValue(items[0], property), context);
            });

        /// <summary>
        /// The converter parameter is the metadata key to read; a non-string key or a non-property
        /// value gives null.
        /// </summary>
        public static readonly A.Converters.DelegateConverter PropertyMetadataConverter = new(
            (p, k) =>
            {
                if (p is not IProperty || k is not string)
                {
                    return null;
                }

                return (p as IProperty).Metadata.GetValue(k as string);
            });

        /// <summary>
        /// Reads the Condition metadata with no owner or context.
        /// </summary>
        public static readonly A.Converters.DelegateConverter PropertyConditionConverter = new(
            p =>
            {
                if (p is not IProperty)
                {
                    return null;
                }

                return C.Metadata<object>.Condition.GetValue((p as IProperty).Metadata, null, null);
            });

        /// <summary>
        /// Holds the column flags, and Refresh runs only after they are set, so every TranslateItem
        /// call it triggers builds columns with them.
        /// </summary>
        private class PropertyToDataGridColumnCollection : C.Collections.TranslatingObservableCollection<IProperty, DataGridColumn>
        {
            private bool _isReadOnly;
            private bool _showConditionEditor;
            private string _context;
            private Type _itemsType;
            private bool _showEditorDirectly;

            public PropertyToDataGridColumnCollection(System.Collections.IEnumerable properties, bool isReadOnly, bool showConditionEditor, string context, Type itemsType, bool showEditorDirectly)
                : base(properties, false)
            {
                _isReadOnly = isReadOnly;
                _showConditionEditor = showConditionEditor;
                _context = context;
                _itemsType = itemsType;
                _showEditorDirectly = showEditorDirectly;
                Refresh();
            }

            public override DataGridColumn TranslateItem(IProperty item)
            {
                return item.ToDataGridColumn(_isReadOnly, _showConditionEditor, _context, _itemsType, _showEditorDirectly);
            }
        }

        /// <summary>
        /// Applies the converters in array order, feeding each output into the next, with the same
        /// target type, parameter and culture for every converter. Conversion back is not
        /// supported, so it suits one-way bindings only.
        /// </summary>
        private class SequentialConverter : IValueConverter
        {
            private IValueConverter[] _converters;

            public SequentialConverter(IValueConverter[] converters)
            {
                _converters = converters;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                foreach (var converter in _converters)
                {
                    value = converter.Convert(value, targetType, parameter, culture);
                }

                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns the first visible tab-stop Control among the value presenter's descendants, or
        /// null if there is none or no presenter. If that control is an InstanceValueEditor, the
        /// search moves into its EditorPresenter and takes the first tab stop there, without
        /// checking visibility.
        /// </summary>
        public static Control FindFocusableChild(this PropertyControl pc)
        {
            if (C.TypeHelper.IsNull(pc.ValuePresenter))
            {
                return null;
            }
            var child = pc.ValuePresenter
                .AllChildren().OfType<Control>()
                .FirstOrDefault(c => c.IsTabStop && c.IsVisible);

            if (child is InstanceValueEditor)
            {
                child = (child as InstanceValueEditor).EditorPresenter.AllChildren().OfType<Control>()
                .FirstOrDefault(c => c.IsTabStop);
            }
            return child;
        }
    }
}
