/*
 * Implements a read-only control that shows an Enum Value as DisplayValue. DisplayValue is the
 * mapped object from ValueToDisplayValue, or the value itself when there is no mapping. It is
 * computed once in OnInitialized and recomputed whenever Value or the map is replaced after
 * initialization.
 */
using System;

using System.Collections.Generic;


using System.Windows;

using System.Windows.Controls;



namespace LorsaRa.UI.WPF {
    public class EnumViewer : Control {

        public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Enum), typeof(EnumViewer), new FrameworkPropertyMetadata(default(Enum), OnChanged));

        public static DependencyProperty DisplayValueTemplateProperty = DependencyProperty.Register("DisplayValueTemplate", typeof(DataTemplate), typeof(EnumViewer));

        /// <summary>
        /// Changing this property also runs OnChanged, but only a new dictionary does; adding
        /// entries to the existing dictionary raises no property change and leaves DisplayValue
        /// stale.
        /// </summary>
        public static DependencyProperty ValueToDisplayValueProperty = DependencyProperty.Register("ValueToDisplayValue", typeof(Dictionary<Enum, object>), typeof(EnumViewer), new PropertyMetadata(OnChanged));

        public static DependencyProperty DisplayValueProperty = DependencyProperty.Register("DisplayValue", typeof(object), typeof(EnumViewer), new PropertyMetadata());



        static EnumViewer() {

            DefaultStyleKeyProperty.OverrideMetadata(typeof(EnumViewer), new FrameworkPropertyMetadata(typeof(EnumViewer)));

        }



        public EnumViewer() {

            // Keeps the viewer out of keyboard tab navigation.
            this.IsTabStop = false;

        }



        public Enum Value {

            get {

                return (Enum)this.GetValue(ValueProperty);

            }

            set {

                this.SetValue(ValueProperty, value);

            }

        }



        public DataTemplate DisplayValueTemplate {

            get {

                return (DataTemplate)this.GetValue(DisplayValueTemplateProperty);

            }

            set {

                this.SetValue(DisplayValueTemplateProperty, value);

            }

        }



        public Dictionary<Enum, object> ValueToDisplayValue {

            get {

                return this.GetValue(ValueToDisplayValueProperty) as Dictionary<Enum, object>;

            }

            set {

                this.SetValue(ValueToDisplayValueProperty, value);

            }

        }



        public object DisplayValue {

            get {

                return this.GetValue(DisplayValueProperty);

            }

            set {

                this.SetValue(DisplayValueProperty, value);

            }

        }



        protected override void OnInitialized(EventArgs e) {

            base.OnInitialized(e);

            this.EnsureDisplayValue();

        }



        /// <summary>
        /// A null Value gives a null DisplayValue. Otherwise the mapped display object is used, or
        /// the value itself when it is not mapped.
        /// </summary>
        private void EnsureDisplayValue() {

            Enum value = this.Value;

            if (value != null) {

                this.DisplayValue = this.Convert(value);

            }

            else {

                this.DisplayValue = null;

            }

        }



        /// <summary>
        /// For example, with a map holding Red to "Crimson", Red gives "Crimson", while Blue, or
        /// any value when the map is null, gives the enum value unchanged.
        /// </summary>
        private object Convert(Enum value) {

            Dictionary<Enum, object> valueToItem = this.ValueToDisplayValue;

            object item;

            if (valueToItem == null || !valueToItem.TryGetValue(value, out item)) {

                item = value;

            }

            return item;

        }



        /// <summary>
        /// Changes made before initialization, such as property sets during loading, are skipped
        /// here because OnInitialized computes DisplayValue once from the final values.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {

            EnumViewer viewer = d as EnumViewer;

            if (!viewer.IsInitialized) {

                return;

            }

            viewer.EnsureDisplayValue();

        }

    }

}
