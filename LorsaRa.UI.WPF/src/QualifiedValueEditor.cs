/*
 * Edits a value that carries a quality, showing it in a chosen display quality and offering a list
 * of qualities to choose from. Changes to the value, the quality list, the display quality,
 * ShowQuality and the context maps all end in EnsureQualities. EnsureQualities derives
 * DisplayQuality and Qualities from the value's quality and the AppInitialization context maps.
 * Converter is the default ValueConverter and reads DisplayQuality from the editor passed as its
 * parameter. The flags _skipEnsureQualities and _fixDisplayQuality are the state these callbacks
 * share.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Qualities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LorsaRa.UI.WPF
{
    public class QualifiedValueEditor : ValueControl
    {
        //---------------------------------------------------------------
        static QualifiedValueEditor()
        {
            // Qualities and DisplayQuality both call EnsureQualities when they change, which is
            // why EnsureQualities guards against reentry.
            QualitiesProperty = DependencyProperty.Register("Qualities", typeof(IEnumerable<IQuality>), typeof(QualifiedValueEditor), new UIPropertyMetadata(OnQualitiesChanged));
            DisplayQualityProperty = DependencyProperty.Register("DisplayQuality", typeof(IQuality), typeof(QualifiedValueEditor), new UIPropertyMetadata(OnDisplayQualityChanged));
            // ShowQuality defaults to true and is inherited down the element tree, so setting it
            // on a container reaches nested editors; SetShowQuality sets the attached form.
            ShowQualityProperty = DependencyProperty.RegisterAttached("ShowQuality", typeof(bool), typeof(Control), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits, OnShowQualityChanged));
            QualityTemplateProperty = DependencyProperty.Register("QualityTemplate", typeof(DataTemplate), typeof(QualifiedValueEditor));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(QualifiedValueEditor), new FrameworkPropertyMetadata(typeof(QualifiedValueEditor)));

            // Overrides the base default for this type only, so an editor uses Converter unless a
            // ValueConverter is set explicitly.
            ValueConverterProperty.OverrideMetadata(typeof(QualifiedValueEditor), new System.Windows.UIPropertyMetadata(Converter.Instance, ValueControl.OnDependencyPropertyChanged));
        }

        //---------------------------------------------------------------
        #region QualifiedValueEditor Properties

        public IQuality DisplayQuality
        {
            get
            {
                return GetValue(DisplayQualityProperty) as IQuality;
            }
            
            set
            {
                this.SetValue(DisplayQualityProperty, value);
            }
        }
        public static readonly DependencyProperty DisplayQualityProperty;

        public IEnumerable<IQuality> Qualities
        {
            get
            {
                return (IEnumerable<IQuality>)base.GetValue(QualitiesProperty);
            }

            set
            {
                this.SetValue(QualitiesProperty, value);
            }
        }
        public static readonly DependencyProperty QualitiesProperty;

        public bool ShowQuality
        {
            get
            {
                return (bool)base.GetValue(ShowQualityProperty);
            }

            set
            {
                this.SetValue(ShowQualityProperty, value);
            }
        }
        public static readonly DependencyProperty ShowQualityProperty;

        public DataTemplate QualityTemplate
        {
            get
            {
                return (DataTemplate)base.GetValue(QualityTemplateProperty);
            }

            set
            {
                this.SetValue(QualityTemplateProperty, value);
            }
        }
        public static readonly DependencyProperty QualityTemplateProperty;

        #endregion


        //---------------------------------------------------------------
        private bool _skipEnsureQualities = false;
        /// <summary>
        /// Set when DisplayQuality changes from outside EnsureQualities, which pins it against the
        /// context lookup in GetDisplayQuality; a change made by EnsureQualities itself clears it.
        /// </summary>
        private bool _fixDisplayQuality = false;

        //---------------------------------------------------------------
        #region QualifiedValueEditor Methods

        public static IEnumerable<IQuality> GetQualitiesFromQualityContext(IQuality quality)
        {
            // Stays null unless the quality has a Guid context with an entry in
            // ContextToQualities, so callers must handle null.
            IEnumerable<IQuality> result = null;

            if (quality is IHaveContext<Guid>)
            {
                var context = ((IHaveContext<Guid>)quality).Context;

                AppInitialization.Instance.ContextToQualities.TryGetValue(context, out result);
            }

            return result;
        }

        public static void SetShowQuality(DependencyObject control, bool showQuality)
        {
            control.SetValue(QualifiedValueEditor.ShowQualityProperty, showQuality);
        }

        protected void EnsureQualities()
        {
            // Work is skipped until initialization; OnInitialized, after its base call, runs
            // EnsureQualities again to catch up.
            if (!base.IsInitialized)
            {
                return;
            }

            if (_skipEnsureQualities)
            {
                return;
            }

            // Assigning Qualities and DisplayQuality below fires their callbacks, which come back
            // here; the flag turns those nested calls into no-ops and marks the change as
            // internal. The finally block resets it on every early return.
            _skipEnsureQualities = true;
            try
            {
                var haveQuality = this.Value as IHaveQuality;
                if (haveQuality == null)
                {
                    return;
                }
                var quality = haveQuality.Quality;
                if (quality == null)
                {
                    return;
                }

                var displayQuality = GetDisplayQuality(quality);
                
                // With ShowQuality off, the list is left as it is and only DisplayQuality is
                // refreshed.
                if (ShowQuality)
                {
                    Qualities = GetQualities(displayQuality);
                }

                // Assigned while the flag is set, so OnDisplayQualityChanged leaves
                // _fixDisplayQuality false and this derived value does not pin itself.
                DisplayQuality = displayQuality;
            }
            finally
            {
                _skipEnsureQualities = false;
            }
        }

        protected IQuality GetDisplayQuality(IQuality quality)
        {
            var result = DisplayQuality;

            // Unless pinned, a quality with a Guid context lets ContextToDisplayQuality supply the
            // result, and the current display quality is passed as the second argument.
            if ((result == null) || (!_fixDisplayQuality))
            {
                if (quality is IHaveContext<Guid>)
                {
                    var context = ((IHaveContext<Guid>)quality).Context;

                    result = AppInitialization.Instance.ContextToDisplayQuality.Value(context, result);
                }
            }

            // Falls back to the value's own quality, so a non-null input never yields null; e.g.
            // DisplayQuality null and quality Q without a context gives Q.
            if (result == null)
            {
                result = quality;
            }

            return result;
        }

        protected IList<IQuality> GetQualities(IQuality quality)
        {
            // The display quality is always the first entry; the current Qualities and then the
            // context's qualities follow through AddNotContained, so earlier entries carry into
            // each new list.
            var result = new List<IQuality>();

            result.Add(quality);
            var qualities = Qualities;
            if (qualities != null)
            {
                result.AddNotContained(qualities);
            }

            var qualitiesInContext = GetQualitiesFromQualityContext(quality);
            if (qualitiesInContext != null)
            {
                result.AddNotContained(qualitiesInContext);
            }

            return result;
        }

        protected override void OnValueChanged(DependencyPropertyChangedEventArgs e)
        {
            // Both updates are done inside the DeferSetup scope, before base.OnValueChanged runs.
            using (DeferSetup())
            {
                EnsureQualities();
                // Only an IHaveQualityWritable value is editable, which is also the only kind
                // ConvertBack writes to; any other value, null included, makes the editor
                // read-only.
                IsReadOnlyValue = !(e.NewValue is IHaveQualityWritable);
            }

            base.OnValueChanged(e);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            EnsureQualities();
        }

        /// <summary>
        /// The pin flag is set before EnsureQualities runs: a change from outside pins the display
        /// quality, a change made inside EnsureQualities does not.
        /// </summary>
        private static void OnDisplayQualityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
           (d as QualifiedValueEditor)._fixDisplayQuality = !(d as QualifiedValueEditor)._skipEnsureQualities;
            var qualifiedValueEditor = d as QualifiedValueEditor;
            qualifiedValueEditor.EnsureQualities();
            // Converter's output depends on DisplayQuality, so the converted value is synchronized
            // again.
            qualifiedValueEditor.SynchronizeConvertedValue(true);
        }

        private static void OnShowQualityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var qualifiedValueEditor = d as QualifiedValueEditor;
            var newValue = (bool)e.NewValue;

            // Only switching ShowQuality on rebuilds the list. The inherited attached value can
            // change on elements that are not editors, hence the null check.
            if ((qualifiedValueEditor != null) && newValue)
            {
                qualifiedValueEditor.EnsureQualities();
            }
        }

        private static void OnQualitiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var qualifiedValueEditor = d as QualifiedValueEditor;

            qualifiedValueEditor.EnsureQualities();
        }

        /// <summary>
        /// A null new value is ignored, and d may be an element of any type, hence the type check.
        /// </summary>
        private static void OnContextToQualitiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = e.NewValue;

            if (newValue == null)
            {
                return;
            }

            var qualifiedValueEditor = d as QualifiedValueEditor;

            if (qualifiedValueEditor != null)
            {
                qualifiedValueEditor.EnsureQualities();
            }
        }

        private static void OnContextToDisplayQualityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newValue = e.NewValue;

            if (newValue == null)
            {
                return;
            }

            var qualifiedValueEditor = d as QualifiedValueEditor;

            if (qualifiedValueEditor != null)
            {
                qualifiedValueEditor.EnsureQualities();
            }
        }

        #endregion

        //---------------------------------------------------------------
        #region Converter

        public class Converter : IValueConverter
        {
            public static readonly Converter Instance = new Converter();

            /// <summary>
            /// The parameter must be the editor, because the display quality comes from it; the
            /// result is null unless the value has a quality and the editor has a DisplayQuality.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                object result = null;

                var qualifiedValue = value as IHaveQuality;
                
                if (qualifiedValue != null)
                {
                    var displayQuality = (parameter as QualifiedValueEditor).DisplayQuality;
                    if (displayQuality != null)
                    {
                        var quality = qualifiedValue.Quality;
                        dynamic sourceValue = qualifiedValue;

                        // A writable value is switched to the display quality in place and its
                        // Value read back; any other value returns ConvertTo(displayQuality). Both
                        // calls are bound at run time through dynamic.
                        if (qualifiedValue is IHaveQualityWritable)
                        {
                            ((IHaveQualityWritable)qualifiedValue).Quality = displayQuality;
                            result = sourceValue.Value;
                        }
                        else
                        {
                            result = sourceValue.ConvertTo(displayQuality);
                        }
                    }
                }

                return result;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The target is the editor's Value, reached through the parameter, and the edit is
                // written into it in place.
                var qualifiedValue = (parameter as QualifiedValueEditor).Value as IHaveQuality;

                if (qualifiedValue is IHaveQualityWritable)
                {
                    var qualifiedValueType = qualifiedValue.GetType();
                    dynamic sourceValue = qualifiedValue;

                    // The first generic argument of the runtime type is the conversion target, so
                    // a non-generic runtime type makes this index throw; e.g. with double there,
                    // the input "2.5" goes to TypeHelper.ConvertTo as a request for a double.
                    var valueType = qualifiedValueType.GetGenericArguments()[0];
                    value = LorsaRa.Common.TypeHelper.ConvertTo(value, valueType);
                    var quality = qualifiedValue.Quality;

                    sourceValue.Value = value;
                }
                    
                // Binding.DoNothing leaves the binding source untouched; a writable value has
                // already been changed, and an edit to any other value is dropped.
                return Binding.DoNothing;
            }
        }

        #endregion

        //---------------------------------------------------------------
        #region QualityVisibilityConverter

        public class QualityVisibilityConverter : IMultiValueConverter
        {
            public static readonly QualityVisibilityConverter Instance = new QualityVisibilityConverter();

            /// <summary>
            /// values holds ShowQuality, a bool that forces the single-quality case, and the
            /// quality list; the bool parameter inverts the result.
            /// </summary>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                var result = Visibility.Collapsed;

                // ShowQuality?
                if (!((bool)values[0]))
                {
                    // With ShowQuality off, both the normal and the inverted element collapse.
                    return result;
                }

                // 0..1 ShowQualities? 
                bool showIfLessThen2Qualities = (bool)values[1];

                // Visibility  of quality
                var showInvers = (bool)parameter;

                // Special case only ShowQualities property is set in markup
                if (showIfLessThen2Qualities)
                {
                    // Switch visibility
                    if (showInvers)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }

                // Null or exactly one quality is handled like the forced case, while an empty list
                // takes the last branch; e.g. parameter false gives Visible for two qualities and
                // Collapsed for one.
                var qualities = (IEnumerable<IQuality>)values[2];
                // Has quality?
                if ((qualities == null) || (qualities.Count() == 1))
                {
                    // Switch visibility
                    if (showInvers)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }

                // Switch visibility
                if (showInvers)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
