/*
 * Declares a templated control that shows one color, with a corner radius. Both are dependency
 * properties that trigger a re-render when they change. ColorPicker takes ColorProperty through
 * AddOwner, so both controls share one registered property.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace LorsaRa.UI.WPF.Colors
{
    public class ColorPad : Control
    {
        #region Dependency properties

        public static DependencyProperty ColorProperty;
        public static DependencyProperty CornerRadiusProperty;

        #endregion

        #region Constructors

        /// <summary>
        /// Registers both properties and points the default style key at this type. The control's
        /// look therefore comes from a style keyed by ColorPad, and without one it renders nothing.
        /// </summary>
        static ColorPad()
        {
            ColorProperty = DependencyProperty.Register(nameof(Color),
                typeof(Color), typeof(ColorPad),
                new FrameworkPropertyMetadata(System.Windows.Media.Colors.White,
                    FrameworkPropertyMetadataOptions.AffectsRender));

            CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius),
                typeof(double), typeof(ColorPad),
                new FrameworkPropertyMetadata(3.0d,
                    FrameworkPropertyMetadataOptions.AffectsRender));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPad),
                new FrameworkPropertyMetadata(typeof(ColorPad)));
        }

        #endregion

        #region Properties

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        #endregion
    }
}
