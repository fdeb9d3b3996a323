/*
 * Implements a control that edits an Enum Value through one UIItem per enum member, exposed by
 * View. Each item's IsSelected reads and writes Value, either as a single choice or, for flags
 * types, as individual bits. The items come from a CollectionViewSource whose Source is a OneTime
 * binding to Value through EnumToUIItemsConverter. Because the binding is OneTime, the list is
 * rebuilt only when OnValueChanged sees the enum type change and calls GenerateItems. ValueToItem
 * maps members to display items, and ItemPredicate filters which members appear.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Data;

using LorsaRa.Common;



namespace LorsaRa.UI.WPF {

    public class EnumEditor : Control, INotifyPropertyChanged {

        public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Enum), typeof(EnumEditor), new FrameworkPropertyMetadata(default(Enum), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(EnumEditor));

        public static DependencyProperty IsValueFlagsProperty = DependencyProperty.Register("IsValueFlags", typeof(bool), typeof(EnumEditor));

        /// <summary>
        /// Maps enum members to the objects shown for them; members without an entry are shown as
        /// themselves.
        /// </summary>
        public static DependencyProperty ValueToItemProperty = DependencyProperty.Register("ValueToItem", typeof(Dictionary<Enum, object>), typeof(EnumEditor));

        public static DependencyProperty ItemPredicateProperty = DependencyProperty.Register("ItemPredicate", typeof(Predicate<Enum>), typeof(EnumEditor));



        private CollectionViewSource _viewSource;



        static EnumEditor() {

            DefaultStyleKeyProperty.OverrideMetadata(typeof(EnumEditor), new FrameworkPropertyMetadata(typeof(EnumEditor)));

        }



        /// <summary>
        /// The OneTime binding is evaluated only once, so later values of the same type never
        /// rebuild the items. When initValueToItem is true, each instance gets its own empty map;
        /// the Unitialized subclass passes false and leaves ValueToItem null.
        /// </summary>
        protected EnumEditor(bool initValueToItem) {

            this._viewSource = new CollectionViewSource();

            BindingOperations.SetBinding(this._viewSource, CollectionViewSource.SourceProperty, new Binding("Value") {

                Source = this,

                Converter = EnumToUIItemsConverter.Instance,

                ConverterParameter = this,

                Mode = BindingMode.OneTime

            });



            if (initValueToItem) {

                this.ValueToItem = new Dictionary<Enum, object>();

            }

        }



        public EnumEditor() : this(true) { }



        public event PropertyChangedEventHandler PropertyChanged;



        public bool IsValueFlags {

            get {

                return (bool)this.GetValue(IsValueFlagsProperty);

            }

            set {

                this.SetValue(IsValueFlagsProperty, value);

            }

        }



        public Enum Value {

            get {

                return (Enum)this.GetValue(ValueProperty);

            }

            set {

                this.SetValue(ValueProperty, value);

            }

        }



        public DataTemplate ItemTemplate {

            get {

                return (DataTemplate)this.GetValue(ItemTemplateProperty);

            }

            set {

                this.SetValue(ItemTemplateProperty, value);

            }

        }



        public Dictionary<Enum, object> ValueToItem {

            get {

                return this.GetValue(ValueToItemProperty) as Dictionary<Enum, object>;

            }

            set {

                this.SetValue(ValueToItemProperty, value);

            }

        }



        public Predicate<Enum> ItemPredicate {

            get {

                return this.GetValue(ItemPredicateProperty) as Predicate<Enum>;

            }

            set {

                this.SetValue(ItemPredicateProperty, value);

            }

        }



        public ListCollectionView View {

            get {

                return this._viewSource.View as ListCollectionView;

            }

        }



        public SortDescriptionCollection SortDescriptions {

            get {

                return this._viewSource.SortDescriptions;

            }

        }



        /// <summary>
        /// Looks up the display item for a member and falls back to the member itself when there is
        /// no map or no entry for it.
        /// </summary>
        public object Convert(Enum value) {

            Dictionary<Enum, object> valueToItem = this.ValueToItem;

            object item;

            if (valueToItem == null || !valueToItem.TryGetValue(value, out item)) {

                item = value;

            }

            return item;

        }



        /// <summary>
        /// Reverse lookup: a linear scan over the map returns the first key whose value equals item
        /// under object.Equals. With no match, item is cast back to Enum.
        /// </summary>
        public Enum Convert(object item) {

            Dictionary<Enum, object> valueToItem = this.ValueToItem;

            if (valueToItem != null) {

                foreach (var it in valueToItem) {

                    if (object.Equals(it.Value, item)) {

                        return it.Key;

                    }

                }

            }

            return (Enum)item;

        }



        /// <summary>
        /// A change from null to a value counts as a type change. Red to Blue in the same enum
        /// keeps the type, so the existing items are only re-notified; null to Red differs in type
        /// and rebuilds the items.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {

            EnumEditor editor = d as EnumEditor;

            Type oldType = null, newType = null;

            if (e.OldValue != null) {

                oldType = e.OldValue.GetType();

            }

            if (e.NewValue != null) {

                newType = e.NewValue.GetType();

                // IsValueFlags is updated before GenerateItems runs because the converter reads it
                // to decide whether zero-valued members are skipped.
                editor.IsValueFlags = TypeHelper.IsFlags(e.NewValue as Enum);

            }

            else {

                editor.IsValueFlags = false;

            }

            if (newType != oldType) {

                editor.GenerateItems();

            }

            else if (editor.View != null) {

                // Re-selects, in a ComboBoxEx found under the editor, the first item whose Value
                // equals the new value, so the combo box's selection keeps up without a rebuild.
                ComboBoxEx cb = Helper.FindChild<ComboBoxEx>(editor);

                if (cb != null) {

                    foreach (UIItem item in cb.ItemsSource) {

                        if (item.Value.Equals(editor.Value)) {

                            cb.SelectedItem = item;

                            break;

                        }

                    }

                }

                // UIItem computes IsSelected from the editor's Value and does not observe it, so
                // each item has to be told to refresh.
                foreach (UIItem item in editor.View) {

                    item.OnPropertyChanged("IsSelected");

                }

            }

        }



        /// <summary>
        /// UpdateTarget makes the OneTime binding read Value again and run the converter, which
        /// produces a new item list; the View notification lets bindings to View pick up the new
        /// view.
        /// </summary>
        private void GenerateItems() {

            BindingExpressionBase e = BindingOperations.GetBindingExpressionBase(this._viewSource, CollectionViewSource.SourceProperty);

            e.UpdateTarget();

            if (this.PropertyChanged != null) {

                this.PropertyChanged(this, new PropertyChangedEventArgs("View"));

            }

        }



        /// <summary>
        /// Starts with a null ValueToItem, so every item displays the raw enum member unless a map
        /// is assigned later.
        /// </summary>
        public class Unitialized : EnumEditor {

            public Unitialized() : base(false) { }

        }



        /// <summary>
        /// Represents one enum member bound to its editor. Its selection state is always derived
        /// from the editor's current Value and is never stored.
        /// </summary>
        private class UIItem : INotifyPropertyChanged, ISelectedWritable {

            private EnumEditor _editor;

            private Enum _value;



            public UIItem(EnumEditor editor, Enum value) {

                this._editor = editor;

                this._value = value;

            }



            public EnumEditor Editor {

                get { return this._editor; }

            }



            public Enum Value {

                get { return this._value; }

            }



            /// <summary>
            /// For flags, selection means the member's bit is set in Value according to
            /// TypeHelper.IsSet; otherwise it means plain equality.
            /// </summary>
            public bool IsSelected {

                get {

                    if (this.Editor.IsValueFlags) {

                        return TypeHelper.IsSet(this.Editor.Value, this.Value);

                    }

                    return object.Equals(this.Editor.Value, this.Value);

                }

                // For flags, TypeHelper.Set applies this member's bit to Value according to the
                // new state. Otherwise only true assigns Value, and false is ignored, so
                // deselecting never clears the value. Either way, the assignment reaches
                // OnValueChanged, which re-notifies every item.
                set {

                    if (this.Editor.IsValueFlags) {

                        this.Editor.Value = (Enum)TypeHelper.Set(this.Editor.Value, this.Value, value);

                    }

                    else if (value) {

                        this.Editor.Value = this.Value;

                    }

                }

            }



            /// <summary>
            /// Goes through the editor's ValueToItem mapping, so Text and ToString show the mapped
            /// item when there is one.
            /// </summary>
            public object Item {

                get {

                    return this.Editor.Convert(this.Value);

                }

            }



            public string Text {

                get {

                    return ToString();

                }

            }



            public override string ToString() {

                return this.Item.ToString();

            }



            public event PropertyChangedEventHandler PropertyChanged;



            internal void OnPropertyChanged(string propertyName) {

                if (PropertyChanged != null) {

                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

                }

            }

        }



        /// <summary>
        /// Builds the UIItem list from the runtime type of Value. A null value yields null, so the
        /// view is empty.
        /// </summary>
        private class EnumToUIItemsConverter : IValueConverter {

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {

                if (value == null) {

                    return null;

                }



                EnumEditor editor = parameter as EnumEditor;

                Predicate<Enum> predicate = editor.ItemPredicate;



                List<UIItem> enums = new List<UIItem>();

                if (editor != null) {

                    // Enumerates every member of the value's enum type. It keeps only those that
                    // pass ItemPredicate, when one is set, and for flags types drops members whose
                    // numeric value is 0, such as a None member, which has no bit to set or clear.
                    foreach (Enum val in Enum.GetValues(value.GetType())) {

                        if (predicate == null || predicate(val)) {

                            if (!editor.IsValueFlags || System.Convert.ToInt64(val) != 0) {

                                enums.Add(new UIItem(editor, val));

                            }

                        }

                    }

                }

                return enums;

            }



            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {

                throw new NotSupportedException();

            }



            public static readonly EnumToUIItemsConverter Instance = new EnumToUIItemsConverter();

        }

    }

}
