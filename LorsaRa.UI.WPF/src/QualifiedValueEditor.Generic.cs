/*
 * Keeps a typed plain value and its quality in step with the editor's qualified Value, in both
 * directions. Changes to PlainValue or PlainValueQuality, and initialization, rebuild Value from
 * them. When a binding pushes an edit to its source, Value is copied back into PlainValue, in
 * place when the plain value is IMutable. A re-entry flag stops each direction from retriggering
 * the other through property callbacks. The nested Converter, installed as the ValueConverter
 * default, shows Value in the editor's DisplayQuality and writes edits straight into Value, while
 * subclasses supply only how a qualified value is created.
 */
using LorsaRa.Common;
using LorsaRa.Common.Qualities;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Typed editor that also exposes the value as a plain T plus a PlainValueQuality, and keeps
    /// those two in step with the qualified Value.
    /// </summary>
    public abstract class QualifiedValueEditor<T> : QualifiedValueEditor
    {
        //---------------------------------------------------------------
        static QualifiedValueEditor()
        {
            // PlainValue is registered as object, not T, so a binding can push any value; the
            // getter falls back to default(T) for anything that is not a T. It binds two-way by
            // default, so the copy back from Value reaches the bound source without each binding
            // asking for it.
            PlainValueProperty = DependencyProperty.Register("PlainValue", typeof(object), typeof(QualifiedValueEditor<T>),
                new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPlainValueChanged));
            // No default value is given, so PlainValueQuality starts null, and Value stays null
            // until a quality is set.
            PlainValueQualityProperty = DependencyProperty.Register("PlainValueQuality", typeof(IQuality), typeof(QualifiedValueEditor<T>),
                new FrameworkPropertyMetadata(OnPlainValueQualityChanged));

            // Each closed generic type gets the typed Converter below as its default, while
            // changes still go through ValueControl.OnDependencyPropertyChanged.
            ValueConverterProperty.OverrideMetadata(typeof(QualifiedValueEditor<T>), new System.Windows.UIPropertyMetadata(Converter.Instance, ValueControl.OnDependencyPropertyChanged));
        }

        public QualifiedValueEditor()
        {
            // SourceUpdated is raised only by bindings that have NotifyOnSourceUpdated set; edits
            // through other bindings stay in Value and never reach PlainValue.
            this.SourceUpdated += OnSourceUpdated;
        }

        //---------------------------------------------------------------
        #region QualifiedValueEditorT<T> Properties

        public T PlainValue
        {
            get
            {
                var result = this.GetValue(PlainValueProperty);

                if (result is T)
                {
                    return (T)result;
                }
                else
                {
                    // Example: with T = double and the property holding null or a string, the
                    // getter returns 0.0 instead of failing on the cast.
                    return (T)PlainValueProperty.GetMetadata(this).DefaultValue;
                }
            }
            
            set
            {
                this.SetValue(PlainValueProperty, value);
            }
        }
        public static readonly DependencyProperty PlainValueProperty;

        public IQuality PlainValueQuality
        {
            get
            {
                return GetValue(PlainValueQualityProperty) as IQuality;
            }

            set
            {
                this.SetValue(PlainValueQualityProperty, value);
            }
        }
        public static readonly DependencyProperty PlainValueQualityProperty;
        #endregion

        //---------------------------------------------------------------
        #region QualifiedValueEditorT<T> Methods
        protected void SynchronizeQualifiedValue(bool toQualifiedValue)
        {
            // Setting Value or PlainValue below fires callbacks that call this method again, and
            // the flag turns those calls into no-ops. Before IsInitialized, callbacks from
            // properties set in markup are ignored, and OnInitialized makes the first pass once
            // all of them are set.
            if (_skipSynchronizeQualifiedValue || !base.IsInitialized)
            {
                return;
            }

            _skipSynchronizeQualifiedValue = true;
            try
            {
                if (toQualifiedValue)
                {
                    IQualifiedValue<T> qualifiedValue = null;

                    var plainValue = PlainValue;
                    // A quality that is not an IQuality<T> counts as missing, so Value becomes
                    // null.
                    var plainValueQuality = PlainValueQuality as IQuality<T>;
                    if ((plainValue != null) && (plainValueQuality != null))
                    {
                        try
                        {
                            // A plain value the quality does not accept, or one that throws while
                            // being checked or created, leaves Value null rather than holding an
                            // invalid value.
                            if (plainValueQuality.Contains(plainValue))
                            {
                                // The plain value is cloned when possible so edits to Value do not
                                // change the bound plain object.
                                qualifiedValue = CreateQualifiedValue(LorsaRa.Common.Helper.CloneOrDefault(plainValue, plainValue), plainValueQuality);
                            }
                        }
                        catch (Exception)
                        {
                            qualifiedValue = null;
                        }
                    }

                    // This runs even when no value could be made, so a null plain value, a missing
                    // quality or a rejected value always clears ValueType and Value.
                    ValueType = null;
                    Value = qualifiedValue;
                }
                else
                {
                    // Only a writable qualified value is copied back; anything else, or a null
                    // PlainValue or quality, leaves PlainValue untouched.
                    var qualifiedValue = Value as IQualifiedValueWritable<T>;

                    var plainValue = PlainValue;
                    var plainValueQuality = PlainValueQuality;

                    if ((qualifiedValue != null) && (plainValue != null) && (plainValueQuality != null))
                    {
                        // The value is converted into the plain quality, so PlainValue keeps its
                        // own quality while Value may be shown in another.
                        var newValue = qualifiedValue.ConvertTo(plainValueQuality);
                        // Mutable plain values are updated in place so their identity is kept for
                        // the binding source.
                        if (plainValue is IMutable)
                        {
                            (plainValue as IMutable).SetFrom(newValue);
                        }
                        else
                        {
                            // This set fires OnPlainValueChanged, which returns at once because
                            // the flag is still set.
                            PlainValue = newValue;
                        }
                    }
                }
            }
            finally
            {
                // The flag is reset in finally, so an exception from a conversion or setter does
                // not leave synchronization switched off.
                _skipSynchronizeQualifiedValue = false;
            }
        }

        /// <summary>
        /// Runs after a binding pushes an edit back to its source, and copies the edited Value back
        /// into PlainValue.
        /// </summary>
        protected virtual void OnSourceUpdated(object sender, DataTransferEventArgs e)
        {
            SynchronizeQualifiedValue(false);
        }

        /// <summary>
        /// This is called only with a non-null value that the quality contains, and it receives the
        /// IQuality&lt;T&gt; taken from PlainValueQuality.
        /// </summary>
        protected abstract IQualifiedValue<T> CreateQualifiedValue(T value, IQuality quality);

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // IsInitialized is true after base.OnInitialized, so this first pass gets past the
            // guard.
            SynchronizeQualifiedValue(true);
        }

        /// <summary>
        /// Both plain-property callbacks rebuild Value; the copy toward PlainValue runs only from
        /// OnSourceUpdated.
        /// </summary>
        private static void OnPlainValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as QualifiedValueEditor<T>).SynchronizeQualifiedValue(true);
        }

        private static void OnPlainValueQualityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as QualifiedValueEditor<T>).SynchronizeQualifiedValue(true);
        }
        
        #endregion

        //---------------------------------------------------------------
        #region Converter

        public class Converter : IValueConverter
        {
            /// <summary>
            /// One shared instance serves every editor of this T. It keeps no state, because the
            /// editor arrives as the converter parameter.
            /// </summary>
            public static readonly Converter Instance = new Converter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Null is returned when the value has no quality or the editor has no
                // DisplayQuality.
                object result = null;

                var qualifiedValue = value as IHaveQuality;

                // The converter parameter must be the QualifiedValueEditor itself, since its
                // DisplayQuality picks the quality shown.
                if (qualifiedValue != null)
                {
                    // Same as the non-generic converter, except for the strong cast to
                    // IQualifiedValue<T>, which throws for a value of another type.
                    var displayQuality = (parameter as QualifiedValueEditor).DisplayQuality;
                    if (displayQuality != null)
                    {
                        var quality = qualifiedValue.Quality;
                        var theQualifiedValue = (IQualifiedValue<T>)qualifiedValue;

                        // A writable value is switched to the display quality on the object itself
                        // before its Value is read, so later edits through ConvertBack are written
                        // in that quality. A read-only value is left unchanged, and ConvertTo
                        // returns the converted result.
                        if (qualifiedValue is IHaveQualityWritable)
                        {
                            (qualifiedValue as IHaveQualityWritable).Quality = displayQuality;
                            result = theQualifiedValue.Value;
                        }
                        else
                        {
                            result = theQualifiedValue.ConvertTo(displayQuality);
                        }
                    }
                }

                return result;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // This reads the editor's current Value, not the binding's target value, and
                // writes the typed entry into it.
                var qualifiedValue = (parameter as QualifiedValueEditor).Value as IHaveQuality;

                if (qualifiedValue is IHaveQualityWritable)
                {
                    // The entry is first turned into a T by TypeHelper, so the cast on assignment
                    // sees a T.
                    value = LorsaRa.Common.TypeHelper.ConvertTo(value, typeof(T));
                    var quality = qualifiedValue.Quality;

                    (qualifiedValue as IValueWritable<T>).Value = (T)value;
                }
                    
                // Binding.DoNothing keeps the binding from writing anything itself, so the change
                // lives only in the mutated Value object. Values without a writable quality drop
                // the edit.
                return Binding.DoNothing;
            }
        }

        #endregion

        //---------------------------------------------------------------
        #region PlainValueValidationRule class
        public class PlainValueValidationRule : ValidationRule
        {
            //---------------------------------------------------------------
            #region PlainValueValidationRule Construction
            public PlainValueValidationRule(IQuality<T> quality)
            {
                // A null quality is refused here, so Validate always has a quality to check
                // against.
                ValidationHelper.ValidateNonNullArgument(quality, "quality");

                _quality = quality;
            }
            #endregion

            //---------------------------------------------------------------
            #region PlainValueValidationRule Properties
            private IQuality<T> _quality;
            #endregion

            //---------------------------------------------------------------
            #region PlainValueValidationRule Methods
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                // Constructing the value is the whole check: a value that is not a T, or that is
                // rejected by the constructor, yields an invalid result.
                try
                {
                    var qualifiedValue = new QualifiedValue<T>((T)value, _quality);
                }
                catch (Exception ex)
                {
                    // The exception message becomes the ErrorContent of the failed result.
                    return new ValidationResult(false, ex.Message);
                }

                return ValidationResult.ValidResult;
            }
            #endregion
        }
        #endregion

        //---------------------------------------------------------------
        private bool _skipSynchronizeQualifiedValue = false;
    }
}
