/*
 * WPF control that shows one color as a set of numeric components and keeps the two in step
 * through a multi-value converter. A change to Color is split by the converter's ConvertBack into
 * component values. A component's value change comes back through UpdateColor, and Convert
 * rebuilds Color from all component values. A synchronization flag stops each direction from
 * firing the other in an endless loop. When components depend on each other, the flag stays on
 * during UpdateColor, so the new Color flows back and refreshes every sibling.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

using LorsaRa.Common.Colors;
using System.Windows.Media;

namespace LorsaRa.UI.WPF.Colors {
    public class ColorComponentizer : Control {
        /// <summary>
        /// Cleared while one direction of the sync is writing, so writes caused by that sync do not
        /// start the opposite direction.
        /// </summary>
        private bool _componentsSynchronizationEnabled = true;

        #region Color
        public Color Color {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        /// <summary>
        /// Shares the Color property with ColorPad, with a default of White and two-way binding by
        /// default, and sends every change into UpdateComponents.
        /// </summary>
        public static DependencyProperty ColorProperty = ColorPad.ColorProperty.AddOwner(typeof(ColorComponentizer), new FrameworkPropertyMetadata(System.Windows.Media.Colors.White, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnColorChanged));

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((ColorComponentizer)d).UpdateComponents();
        }
        #endregion
        #region ColorComponents
        public ColorComponentCollection ColorComponents {
            get { return (ColorComponentCollection)GetValue(ColorComponentsProperty); }
            set { SetValue(ColorComponentsProperty, value); }
        }
        public static DependencyProperty ColorComponentsProperty = DependencyProperty.Register("ColorComponents", typeof(ColorComponentCollection), typeof(ColorComponentizer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnColorComponentsDPChanged));

        private static void OnColorComponentsDPChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ColorComponentizer colorComponentizer = (ColorComponentizer)d;
            ColorComponentCollection colorComponents = e.NewValue as ColorComponentCollection;
            if (colorComponents != null) {
                // Groups the default view of the new collection by component Name.
                CollectionViewSource.GetDefaultView(colorComponents).GroupDescriptions.Add(new PropertyGroupDescription("Name"));
                // Init and the first sync run only when the collection already holds items. An
                // empty collection gets no owner here.
                if (colorComponents.Count > 0) {
                    colorComponents.Init(colorComponentizer);
                    colorComponentizer.UpdateComponents();
                }
            }
        }
        #endregion
        #region ColorComponentsConverter
        public IMultiValueConverter ColorComponentsConverter {
            get { return (IMultiValueConverter)GetValue(ColorComponentsConverterProperty); }
            set { SetValue(ColorComponentsConverterProperty, value); }
        }
        public static DependencyProperty ColorComponentsConverterProperty = DependencyProperty.Register("ColorComponentsConverter", typeof(IMultiValueConverter), typeof(ColorComponentizer), new FrameworkPropertyMetadata(null, OnColorComponentsConverterDPChanged));

        private static void OnColorComponentsConverterDPChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((ColorComponentizer)d).UpdateComponents();
        }
        #endregion
        #region HasDependentComponents
        private bool _hasDependentComponents;
        /// <summary>
        /// Indicates if components depend on each other, component values are recomputed after each change.
        /// </summary>
        public bool HasDependentComponents {
            get { return _hasDependentComponents; }
            set { _hasDependentComponents = value; }
        }
        #endregion

        #region Header
        private object _header;
        [Localizability(LocalizationCategory.Label)]
        public object Header {
            get { return _header; }
            set { _header = value; }
        }
        #endregion

        #region Methods
        static ColorComponentizer() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorComponentizer), new FrameworkPropertyMetadata(typeof(ColorComponentizer)));
        }

        internal void UpdateColor(ColorComponent component = null) {
            if (!(_componentsSynchronizationEnabled && ColorComponentsConverter != null)) {
                return;
            }
            // With independent components, sync is turned off while Color is set, so
            // OnColorChanged does not split the color straight back into the values the user just
            // entered. With dependent components it stays on, so siblings such as hue in degrees
            // are recomputed from the new color.
            if (!_hasDependentComponents) { _componentsSynchronizationEnabled = false; }
            Color = GetColor(component);
            if (!_hasDependentComponents) { _componentsSynchronizationEnabled = true; }
        }

        /// <summary>
        /// Gathers each component's value into the converter's input array, in collection order,
        /// and asks the converter for a Color. The component is passed as the converter parameter
        /// so it can tell which channel changed. If a value is given, it stands in for that
        /// component's own value, which is how gradient stops preview the colors.
        /// </summary>
        internal Color GetColor(ColorComponent component, double? value = null) {
            for (int i = ColorComponents.Count - 1; i >= 0; i--) {
                ColorComponent colorComponent = ColorComponents[i];
                double iValue;
                if (colorComponent == component && value.HasValue) {
                    iValue = (double)value;
                } else {
                    iValue = colorComponent.Value;
                }
                ColorComponentsConverterObjects[i] = iValue;
            }
            return (Color)ColorComponentsConverter.Convert(ColorComponentsConverterObjects, typeof(Color), component, null);
        }

        private object[] _colorComponentsConverterObjects;
        private object[] ColorComponentsConverterObjects {
            get {
                // The cached input array is reused and reallocated only when the component count
                // changes.
                if (_colorComponentsConverterObjects == null||
                    _colorComponentsConverterObjects.Length != ColorComponents.Count) {

                    _colorComponentsConverterObjects = new object[ColorComponents.Count];
                }
                return _colorComponentsConverterObjects;
            }
        }
        private Type[] _colorComponentsConverterTargetTypes;
        private Type[] ColorComponentsConverterTargetTypes {
            get {
                if (_colorComponentsConverterTargetTypes == null ||
                    _colorComponentsConverterTargetTypes.Length != ColorComponents.Count) {
                    // Each entry of this array is typeof(double), one for each component, and it
                    // is passed to ConvertBack as the target types.
                    _colorComponentsConverterTargetTypes = new Type[ColorComponents.Count];
                    for (int i = ColorComponents.Count - 1; i >= 0; i--) {
                        _colorComponentsConverterTargetTypes[i] = typeof(double);
                    }
                }
                return _colorComponentsConverterTargetTypes;
            }
        }

        private void UpdateComponents() {
            // Nothing runs while the opposite direction is writing, or when there is no converter
            // or no components to fill.
            if (!(_componentsSynchronizationEnabled && ColorComponentsConverter != null &&
                ColorComponents != null && ColorComponents.Count > 0)) {
                return;
            }
            // Sync is turned off while the values are written, so each Value setter's call to
            // UpdateColor returns at once instead of rebuilding Color.
            _componentsSynchronizationEnabled = false;

            object[] converted = ColorComponentsConverter.ConvertBack(Color, ColorComponentsConverterTargetTypes, null, null);
            for (int i = ColorComponents.Count - 1; i >= 0; i--) {
                // Slot i of the converter's output goes to component i, so the converter's order
                // must match the collection's order. Each write still passes the component's range
                // check.
                ColorComponents[i].Value = Convert.ToDouble(converted[i]);
            }
            _componentsSynchronizationEnabled = true;
        }
        #endregion
    }
}
