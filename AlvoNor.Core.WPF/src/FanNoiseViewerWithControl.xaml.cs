/*
 * A templated WPF control for viewing fan noise, with four dependency properties: Noise, Title,
 * TitleStyle and ShowControls. Its look comes from the default style keyed to this type, which
 * binds to those properties. The nested converter turns a WeightFilter value into a decibel unit
 * label for one-way bindings.
 */
using LorsaRa.Physics.Noises;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AlvoNor.Core.WPF
{
    public class FanNoiseViewerWithControl : Control
    {
        public static readonly DependencyProperty NoiseProperty;

        public static readonly DependencyProperty TitleStyleProperty;

        public static readonly DependencyProperty TitleProperty;

        public static readonly DependencyProperty ShowControlsProperty;

        /// <summary>
        /// This and the other wrappers only call GetValue and SetValue; bindings, styles and
        /// templates set the value directly and skip these accessors.
        /// </summary>
        public INoise Noise
        {
			get => (INoise)GetValue(NoiseProperty);
			set => SetValue(NoiseProperty, value);
		}

        public string Title
        {
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

        public Style TitleStyle
        {
			get => (Style)GetValue(TitleStyleProperty);
			set => SetValue(TitleStyleProperty, value);
		}

        /// <summary>
        /// Registered with no metadata, so the default is false.
        /// </summary>
        public bool ShowControls
        {
			get => (bool)GetValue(ShowControlsProperty);
			set => SetValue(ShowControlsProperty, value);
		}

        /// <summary>
        /// All properties are registered here, before any instance exists. The style key override
        /// makes WPF look for a style keyed to this type instead of the one for Control.
        /// </summary>
        static FanNoiseViewerWithControl()
        {
            NoiseProperty = DependencyProperty.Register("Noise", typeof(INoise), typeof(FanNoiseViewerWithControl));
            TitleStyleProperty = DependencyProperty.Register("TitleStyle", typeof(Style), typeof(FanNoiseViewerWithControl));
            TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(FanNoiseViewerWithControl));
            ShowControlsProperty = DependencyProperty.Register("ShowControls", typeof(bool), typeof(FanNoiseViewerWithControl));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FanNoiseViewerWithControl), new FrameworkPropertyMetadata(typeof(FanNoiseViewerWithControl)));
        }
        public class WeightFilterToUnit : IValueConverter
        {
            /// <summary>
            /// The converter keeps no state, so one shared instance can serve every binding.
            /// </summary>
            public static WeightFilterToUnit Instance = new WeightFilterToUnit();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Unboxing throws if value is not a WeightFilter; a null value throws a
                // NullReferenceException.
                WeightFilter weightFilter = (WeightFilter)value;
                switch (weightFilter)
                {
                    case WeightFilter.A:
                        return "dB(A)";
                    case WeightFilter.B:
                        return "dB(B)";
                    case WeightFilter.C:
                        return "dB(C)";
                    case WeightFilter.D:
                        return "dB(D)";
                    case WeightFilter.Z:
                        return "dB(Z)";
                    // Any other value, such as an undefined number cast to WeightFilter, gives the
                    // bare "dB" label.
                    default:
                        return "dB";
                }
            }

            /// <summary>
            /// Only one-way bindings are supported; any conversion back throws.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
