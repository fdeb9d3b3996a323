/*
 * Hosts an interval editor whose bound values are shown in a display quality while the model keeps
 * them in its own quality. The host pushes DisplayQuality and Quality into the nested view model
 * whenever either property or the view model changes, falling back to a display quality looked up
 * from the quality's context. The view model rebuilds its bindings only when Quality changes, so
 * DisplayQuality is assigned first. The bindings then convert each bound value from Quality to
 * DisplayQuality, followed by any ValueConverter that is set.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Data;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Qualities;
using LorsaRa.UI.WPF.MVVM;

using qa = LorsaRa.Common.Qualities;

#endregion Using Directives

namespace LorsaRa.UI.WPF.Containments;

/// <summary>
/// Stellt die Ansichtsmodelle zur Verfügung, mit denen ein Intervall mit einer Größe mit einer <see cref="IQuality"/>
/// bearbeitet werden kann.
/// </summary>
public class QualifiedIntervalEditor<T> : MVVM.ViewHost {
    public IQuality DisplayQuality {
        get => (IQuality) GetValue(DisplayQualityProperty);
        set => SetValue(DisplayQualityProperty, value);
    }

    public IQuality Quality {
        get => (IQuality) GetValue(QualityProperty);
        set => SetValue(QualityProperty, value);
    }

    /// <summary>
    /// Copies DisplayQuality before Quality because only the Quality setter rebuilds the bindings;
    /// unlike OnQualityChanged, no context lookup happens here.
    /// </summary>
    protected override void OnViewModelChanged(DependencyPropertyChangedEventArgs e) {
        base.OnViewModelChanged(e);

        if (e.NewValue is QualifiedIntervalModel model) {
            model.DisplayQuality = DisplayQuality;
            model.Quality = Quality;
        }
    }

    /// <summary>
    /// Change handler shared by both dependency properties; it does nothing unless a
    /// QualifiedIntervalModel is the view model.
    /// </summary>
    private static void OnQualityChanged(object sender, DependencyPropertyChangedEventArgs e) {
        QualifiedIntervalEditor<T> q = sender as QualifiedIntervalEditor<T>;

        if (q.ViewModel is QualifiedIntervalModel model) {
            // Without an explicit display quality, the quality's context selects a default from
            // ContextToDisplayQuality; if there is no entry, the model keeps whatever display
            // quality it had.
            if (TypeHelper.IsNull(q.DisplayQuality)) {
                if (q.Quality is IHaveContext<Guid> qaWithContext) {
                    IContext<Guid> context = qaWithContext.Context;

                    if (AppInitialization.Instance.ContextToDisplayQuality.TryGetValue(context, out IQuality displayQuality)) {
                        model.DisplayQuality = displayQuality;
                    }
                }
            }
            else {
                model.DisplayQuality = q.DisplayQuality;
            }

            // Assigned last so that the rebuild sees the display quality set above; the setter
            // skips the rebuild when the same quality instance is assigned again.
            model.Quality = q.Quality;
        }
    }

    public static readonly DependencyProperty DisplayQualityProperty = DependencyProperty.Register(nameof(DisplayQuality), typeof(IQuality), typeof(QualifiedIntervalEditor<T>), new PropertyMetadata(null, OnQualityChanged));
    public static readonly DependencyProperty QualityProperty = DependencyProperty.Register(nameof(Quality), typeof(IQuality), typeof(QualifiedIntervalEditor<T>), new UIPropertyMetadata(null, OnQualityChanged));

    public class QualifiedIntervalModel : IntervalEditorViewModel<T> {
        private IQuality _quality;
        private IQuality _displayQuality;

        internal IQuality Quality {
            get => _quality;
            set {
                // Reference comparison: only a different instance triggers UpdateBindings.
                if (value == _quality) {
                    return;
                }

                _quality = value;
                UpdateBindings();
            }
        }

        internal IQuality DisplayQuality {
            get => _displayQuality;
            set {
                if (value == _displayQuality) {
                    return;
                }

                // Does not rebuild the bindings; the new value is used at the next UpdateBindings
                // call.
                _displayQuality = value;
            }
        }

        protected override void UpdateBindings() {
            IQuality originalQuality = Quality;
            // With no display quality, the conversion goes from the quality to itself.
            IQuality displayQuality = TypeHelper.IsNull(_displayQuality) ? _quality : _displayQuality;

            IValueConverter converter = ValueConverter;

            if (converter is null) {
                converter = new Converter(originalQuality, displayQuality);
            }
            else {
                // The quality conversion runs before the custom converter in Convert and after it
                // in ConvertBack, so the custom converter always works with values in the display
                // quality.
                converter = new SequentialConverter(new Converter(originalQuality, displayQuality), converter);
            }

            BindingOperations.SetBinding(
                this,
                ToValueProperty,
                new Binding("Model.ToValue") {
                    Converter = converter,
                    ConverterParameter = false,
                    Source = this,
                    Mode = BindingMode.OneWay,
                });

            BindingOperations.SetBinding(
                this,
                FromValueProperty,
                new Binding("Model.FromValue") {
                    Converter = converter,
                    ConverterParameter = true,
                    Source = this,
                    Mode = BindingMode.OneWay,
                });
        }

        /// <summary>
        /// Converts numbers held as strings: both directions turn the value into a double, convert
        /// it between the two qualities with qa.Helper.Convert and format it with the binding's
        /// culture, so a converted result is always a string.
        /// </summary>
        private class Converter : IValueConverter {
            private IQuality _originalQuality;
            private IQuality _displayQuality;

            public Converter(IQuality originalQuality, IQuality displayQuality) {
                _originalQuality = originalQuality;
                _displayQuality = displayQuality;
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                // Anything that is not a string parsable in the given culture, such as null or a
                // boxed double, is returned unchanged; with a German culture, "1,5" parses to 1.5.
                if (!double.TryParse(value as string, System.Globalization.NumberStyles.Any, culture, out double d)) {
                    return value;
                }

                d = qa.Helper.Convert(d, _originalQuality, _displayQuality);
                return d.ToString(culture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                double d;

                if (value is string) {
                    if (!double.TryParse(value as string, System.Globalization.NumberStyles.Any, culture, out d)) {
                        return value;
                    }
                }
                else {
                    // Unlike Convert, non-string input is turned into a double by
                    // TypeHelper.ConvertTo instead of being returned as is.
                    d = (double) TypeHelper.ConvertTo(value, typeof(double), null, null, culture);
                }

                // The direction is reversed here, from the display quality back to the original
                // quality.
                d = qa.Helper.Convert(d, _displayQuality, _originalQuality);
                return d.ToString(culture);
            }
        }

        private class SequentialConverter : IValueConverter {
            private IValueConverter _converterA;
            private IValueConverter _converterB;

            /// <summary>
            /// _converterA is the first argument and runs first in Convert, while _converterB runs
            /// first in ConvertBack.
            /// </summary>
            public SequentialConverter(IValueConverter converterA, IValueConverter converterB) {
                _converterA = converterA;
                _converterB = converterB;
            }

            /// <summary>
            /// The output of the first converter is the input of the second; both receive the same
            /// target type and parameter.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                value = _converterA.Convert(value, targetType, parameter, culture);
                return _converterB.Convert(value, targetType, parameter, culture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                value = _converterB.ConvertBack(value, targetType, parameter, culture);
                return _converterA.ConvertBack(value, targetType, parameter, culture);
            }
        }
    }
}
