/*
 * A control for choosing any combination of text decorations from an available set, with the
 * choice exposed as a two-way-bindable TextDecorationCollection. The constructor multi-binds
 * AvailableTextDecorations and IsSimple into a private CollectionViewSource. Its converter wraps
 * each available decoration, or just Underline when IsSimple, in a UIItem, and View exposes the
 * result. A UIItem reads IsSelected from the selector's current collection and writes back a new
 * collection rather than editing the old one. When TextDecorations changes, every item is told to
 * re-read IsSelected; when an observable available list changes, the view's binding is re-run to
 * rebuild the items.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Globalization;
using LorsaRa.UI.WPF.Properties;

namespace LorsaRa.UI.WPF
{
    public class TextDecorationSelector : Control
    {
        /// <summary>
        /// One selectable entry that wraps a decoration. It holds no selection state of its own, so
        /// IsSelected always reflects the owning selector's TextDecorations.
        /// </summary>
        public class UIItem : INotifyPropertyChanged, ISelectedWritable
        {
            public event PropertyChangedEventHandler? PropertyChanged;

            public UIItem(TextDecorationSelector selector, TextDecoration value)
            {
                _selector = selector;
                _value = value;
                // A one-element collection that a template can bind to TextDecorations to draw
                // just this decoration.
                _valueCollection = new TextDecorationCollection() { value };
            }

            private TextDecorationSelector _selector;
            private TextDecoration _value;
            private TextDecorationCollection _valueCollection;

            public TextDecorationSelector Selector
            {
                get { return _selector; }
            }

            public TextDecoration Value
            {
                get { return _value; }
            }

            public TextDecorationCollection ValueCollection
            {
                get { return _valueCollection; }
            }

            public bool IsSelected
            {
                get
                {
                    TextDecorationCollection? textDecorations = Selector.TextDecorations;
                    // A null collection means nothing is selected.
                    return textDecorations != null ? textDecorations.Contains(Value) : false;
                }

                set
                {
                    // Returning when nothing changes avoids writing an equal new collection back
                    // to the selector.
                    if (IsSelected == value)
                        return;

                    TextDecorationCollection? textDecorations = Selector.TextDecorations;

                    if (value)
                    {
                        // A copy is made before adding because the current collection may be
                        // frozen or shared with the binding source. Assigning a new instance also
                        // makes the property change callback fire.
                        if (textDecorations == null)
                            textDecorations = new TextDecorationCollection();
                        else
                            textDecorations = new TextDecorationCollection(textDecorations);

                        textDecorations.Add(Value);
                    }
                    else if (textDecorations != null)
                    {
                        // Removing the only decoration, or deselecting from an empty collection,
                        // yields null rather than an empty collection. For example, {Underline}
                        // minus Underline becomes null, while {Underline, Strikethrough} minus
                        // Underline becomes a new {Strikethrough}.
                        if (textDecorations.Count == 0 || (textDecorations.Count == 1 && textDecorations[0] == Value))
                            textDecorations = null;
                        else
                        {
                            textDecorations = new TextDecorationCollection(textDecorations);
                            textDecorations.Remove(Value);
                        }
                    }

                    // This assignment runs OnTextDecorationsChanged, which notifies every item,
                    // this one included.
                    Selector.TextDecorations = textDecorations;
                }
            }

            public object Item
            {
                // The display object comes from the selector's Convert, so ValueToItem entries
                // override the built-in letter TextBlock.
                get { return Selector.Convert(Value); }
            }

            public string Text
            {
                get { return ToString(); }
            }

            public override string ToString()
            {
                return Item.ToString();
            }

            internal void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public class TextDecorationCollectionToUIItemsConverter : IMultiValueConverter
        {
            public static readonly TextDecorationCollectionToUIItemsConverter Instance = new TextDecorationCollectionToUIItemsConverter();

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // values[0] is AvailableTextDecorations. values[1] (IsSimple) is not read, because
                // the selector's own IsSimple is checked instead; its presence in the MultiBinding
                // still makes the items rebuild when IsSimple changes.
                IEnumerable<TextDecoration>? sources = values[0] as IEnumerable<TextDecoration>;
                TextDecorationSelector selector = parameter as TextDecorationSelector;

                if (sources == null || selector == null)
                    return null;

                var result = new List<UIItem>();

                // In simple mode, the list holds only Underline, whatever decorations are
                // available.
                if (selector.IsSimple)
                    result.Add(new UIItem(selector, System.Windows.TextDecorations.Underline[0]));
                else
                    foreach (var text in sources)
                        result.Add(new UIItem(selector, text));

                return result;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The default available set, made of the first element of each of the four built-in
        /// decoration collections.
        /// </summary>
        public static TextDecoration[] DefaultTextDecorations;
        public static DependencyProperty TextDecorationsProperty, AvailableTextDecorationsProperty, IsSimpleProperty, ItemTemplateProperty;

        static TextDecorationSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextDecorationSelector), new FrameworkPropertyMetadata(typeof(TextDecorationSelector)));

            DefaultTextDecorations = new TextDecoration[] { System.Windows.TextDecorations.Underline[0], System.Windows.TextDecorations.Baseline[0], System.Windows.TextDecorations.Strikethrough[0], System.Windows.TextDecorations.OverLine[0] };

            // A null default means no decoration is selected.
            TextDecorationsProperty = DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(TextDecorationSelector), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnTextDecorationsChanged)));
            AvailableTextDecorationsProperty = DependencyProperty.Register("AvailableTextDecorations", typeof(IEnumerable<TextDecoration>), typeof(TextDecorationSelector), new PropertyMetadata(DefaultTextDecorations, new PropertyChangedCallback(OnAvailableTextDecorationsChanged)));
            // AddOwner shares the same IsSimple property, with its metadata, that
            // FontWeightSelector registered.
            IsSimpleProperty = IsSimpleProperty = FontWeightSelector.IsSimpleProperty.AddOwner(typeof(TextDecorationSelector));
            ItemTemplateProperty = ItemsControl.ItemTemplateProperty.AddOwner(typeof(TextDecorationSelector));
        }

        public TextDecorationSelector()
        {
            _viewSource = new CollectionViewSource();

            // ConverterParameter hands the converter this selector, so each UIItem can read and
            // write its TextDecorations.
            MultiBinding binding = new MultiBinding();
            binding.Converter = TextDecorationCollectionToUIItemsConverter.Instance;
            binding.ConverterParameter = this;

            Binding subBinding = new Binding("AvailableTextDecorations");
            subBinding.Source = this;
            binding.Bindings.Add(subBinding);

            subBinding = new Binding("IsSimple");
            subBinding.Source = this;
            binding.Bindings.Add(subBinding);

            // Binding the view source's Source rebuilds the items whenever
            // AvailableTextDecorations or IsSimple is replaced.
            BindingOperations.SetBinding(_viewSource, CollectionViewSource.SourceProperty, binding);
        }

        private Dictionary<TextDecoration, object> _valueToItem = new Dictionary<TextDecoration, object>();

        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        public IEnumerable<TextDecoration> AvailableTextDecorations
        {
            get { return (IEnumerable<TextDecoration>)GetValue(AvailableTextDecorationsProperty); }
            set { SetValue(AvailableTextDecorationsProperty, value); }
        }

        public bool IsSimple
        {
            get { return (bool)GetValue(IsSimpleProperty); }
            set { SetValue(IsSimpleProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public ListCollectionView View
        {
            // This is null while the converter returns null, for example when
            // AvailableTextDecorations is null.
            get { return _viewSource.View as ListCollectionView; }
        }

        public Dictionary<TextDecoration, object> ValueToItem
        {
            get { return _valueToItem; }
        }

        /// <summary>
        /// Turns a decoration location into its localized name; any other value yields null.
        /// </summary>
        public static string ToString(TextDecorationLocation value)
        {
            string result = null;

            switch (value)
            {
                case TextDecorationLocation.Baseline:
                    result = Properties.Resources.TextDecorationSelector_Baseline;
                    break;

                case TextDecorationLocation.OverLine:
                    result = Properties.Resources.TextDecorationSelector_OverLine;
                    break;

                case TextDecorationLocation.Strikethrough:
                    result = Properties.Resources.TextDecorationSelector_Strikethrough;
                    break;

                case TextDecorationLocation.Underline:
                    result = Properties.Resources.TextDecorationSelector_Underline;
                    break;
            }

            return result;
        }

        public object Convert(TextDecoration value)
        {
            // An entry in ValueToItem is returned as-is. Otherwise a bold TextBlock is built that
            // shows the first letter of the location name (for example, Strikethrough gives "S"),
            // drawn with that decoration and with the localized name as its tooltip.
            if (!ValueToItem.TryGetValue(value, out var result))
            {
                result = new TextBlock()
                {
                    TextDecorations = new TextDecorationCollection() { value },
                    Text = value.Location.ToString().Substring(0, 1),
                    FontWeight = FontWeights.Bold,
                    ToolTip = ToString(value.Location),
                };
            }

            return result;
        }

        private static void OnTextDecorationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = d as TextDecorationSelector;

            // View is null until the binding has produced items, and then there is nothing to
            // notify.
            if (selector.View != null)
            {
                // UIItem computes IsSelected from the selector, so raising PropertyChanged is how
                // bound elements see the new state.
                foreach (UIItem item in selector.View)
                    item.OnPropertyChanged("IsSelected");
            }
        }

        private static void OnAvailableTextDecorationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = d as TextDecorationSelector;

            // Moving the CollectionChanged subscription to the new list lets only the current list
            // drive regeneration. Removing the handler also keeps the old list from holding a
            // reference to this selector.
            var oldValue = e.OldValue as INotifyCollectionChanged;
            if (oldValue != null)
                oldValue.CollectionChanged -= selector.OnAvailableTextDecorationsChanged;

            var newValue = e.NewValue as INotifyCollectionChanged;
            if (newValue != null)
                newValue.CollectionChanged += selector.OnAvailableTextDecorationsChanged;
        }

        private void OnAvailableTextDecorationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // In simple mode, the list is fixed to Underline, so edits to the available list need
            // no rebuild.
            if (!IsSimple)
                GenerateItems();
        }

        private void GenerateItems()
        {
            // Editing the list in place does not re-run the MultiBinding, because the property
            // still holds the same instance. UpdateTarget re-runs the converter and replaces every
            // UIItem.
            var binding = BindingOperations.GetBindingExpressionBase(_viewSource, CollectionViewSource.SourceProperty);
            binding.UpdateTarget();
        }

        private CollectionViewSource _viewSource;
    } 
}
