/*
 * Models one numeric channel of a color (hue, lightness and so on) for binding in WPF. It holds a
 * value within a hard range and a narrower recommended range, and it formats that value as text.
 * Once a ColorComponentizer is set as Parent, each value change pushes a new color into the parent
 * and resets the cached gradient previews of the sibling components. Each component builds its own
 * gradient lazily by asking the parent what color each value across its recommended range would
 * give. Its constructors assign the range before the value, so the value can be checked against
 * the final bounds.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

using LorsaRa.Common;
using LorsaRa.Common.Colors;


namespace LorsaRa.UI.WPF.Colors {
    public class ColorComponent : INotifyPropertyChanged{
        #region Fields
        /// <summary>
        /// The default keeps Name non-empty even on the parameterless path, because the Name setter
        /// rejects null or empty text.
        /// </summary>
        private string _name ="ColorComponent";
        private object _header;
        #endregion
        #region Properties

        #region Name
        /// <summary>
        /// Name of this component model.
        /// </summary>
        public string Name {
            get { return _name; }
            set {
                // The value is checked for null or empty before it is stored.
                ValidationHelper.ValidateNonNullOrEmptyArgument(value, "Name");

                _name = value;
            }
        }
        #endregion

        #region Header
        /// <summary>
        /// Displayed Header of this component model.
        /// </summary>
        public object Header {
            get {
                // If no header has been given, the Name is shown instead, so a component built
                // with a null header still shows a label.
                if (_header == null)
                    return Name;
                return _header;
            }
            set { _header = value; }
        }
        #endregion

        #region Value
        private double _value;
        /// <summary>
        /// Value of this component model.
        /// </summary>
        public double Value {
            get { return _value; }
            set {
                // An unchanged value returns here, so the parent sync and the change notifications
                // below are skipped, which also cuts short repeated writes during color round
                // trips.
                if (_value == value)
                    return;

                // The new value is checked against both bounds before it is stored. With MinValue
                // 0 and MaxValue 1, for example, 1.2 is checked against the upper bound here.
                LorsaRa.Common.ValidationHelper.ValidateArgument(value, MinValue, ComparisonOperators.GreaterThanOrEqual, "Value");
                LorsaRa.Common.ValidationHelper.ValidateArgument(value, MaxValue, ComparisonOperators.LessThanOrEqual, "Value");

                _value = value;
                // A component not yet attached to a ColorComponentizer only stores its value.
                // Attached ones ask the parent to rebuild its Color from all component values.
                if (Parent != null) {
                    Parent.UpdateColor(this);
                    // Every other component's gradient is built from the current values of its
                    // siblings, so each of them drops its cached stops. This one keeps its own,
                    // because its gradient does not depend on its own value.
                    foreach (ColorComponent colorComponent in Parent.ColorComponents) {
                        if (colorComponent != this)
                            colorComponent.UpdateGradientStops();
                    }
                }

                // TextValue is derived from Value, so both names are raised for bindings.
                OnPropertyChanged("Value");
                OnPropertyChanged("TextValue");
            }
        }
        #endregion

        #region MinValue
        private double _minValue;
        /// <summary>
        /// Minimum value of this component model.
        /// </summary>
        public double MinValue {
            get { return _minValue; }
            set {
                // The new minimum is checked against the current MaxValue. This is why the
                // constructor sets both fields before it goes through these setters.
                LorsaRa.Common.ValidationHelper.ValidateArgument(value, MaxValue, ComparisonOperators.LessThanOrEqual, "MinValue");

                _minValue = value;
            }
        }
        #endregion
        #region MaxValue
        private double _maxValue =1.0;
        /// <summary>
        /// Maximum value of this component model.
        /// </summary>
        public double MaxValue {
            get { return _maxValue; }
            set {
                // The new maximum is checked against the current MinValue.
                LorsaRa.Common.ValidationHelper.ValidateArgument(value, MinValue, ComparisonOperators.GreaterThanOrEqual, "MaxValue");

                _maxValue = value;
            }
        }
        #endregion

        #region RecommendedMinValue
        private double _recommendedMinValue;
        public double RecommendedMinValue {
            get { return _recommendedMinValue; }
            set {
                // The recommended minimum must stay at or above the hard MinValue. It is not
                // checked against RecommendedMaxValue.
                LorsaRa.Common.ValidationHelper.ValidateArgument(value, MinValue, ComparisonOperators.GreaterThanOrEqual, "RecommendedMinValue");

                _recommendedMinValue = value;

                // The text form is raised too, because it is formatted from this value.
                OnPropertyChanged("RecommendedMinValue");
                OnPropertyChanged("TextRecommendedMinValue");
            }
        }
        #endregion

        #region RecommendedMaxValue
        private double _recommendedMaxValue =1.0;
        public double RecommendedMaxValue {
            get { return _recommendedMaxValue; }
            set {
                // The recommended maximum must stay at or below the hard MaxValue.
                LorsaRa.Common.ValidationHelper.ValidateArgument(value, MaxValue, ComparisonOperators.LessThanOrEqual, "RecommendedMaxValue");

                _recommendedMaxValue = value;

                OnPropertyChanged("RecommendedMaxValue");
                OnPropertyChanged("TextRecommendedMaxValue");
            }
        }
        #endregion

        #region SmallChange
        private double _smallChange =0.01;
        public double SmallChange {
            get { return _smallChange; }
            set {
                // SmallChange is the step the gradient loop adds on each pass, so zero or a
                // negative step is refused.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("SmallChange", value, "Must be > 0.");

                _smallChange = value;
            }
        }
        #endregion

        #region LargeChange
        private double _largeChange =0.1;
        public double LargeChange {
            get { return _largeChange; }
            set {
                // LargeChange must be strictly positive, like SmallChange.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException("LargeChange", value, "Must be > 0.");

                _largeChange = value;
            }
        }
        #endregion

        #region TextValueFormat
        /// <summary>
        /// Plain "F" uses the number of decimals the culture gives by default. The IColorComponent
        /// constructor replaces it with a precision such as "F2".
        /// </summary>
        private string _textValueFormat ="F";
        public string TextValueFormat {
            get { return _textValueFormat; }
            set { _textValueFormat = value; }
        }
        #endregion

        #region TextValueCulture
        /// <summary>
        /// A null culture makes the ToString and Parse calls below use the current culture.
        /// </summary>
        private CultureInfo _textValueCulture;
        public CultureInfo TextValueCulture {
            get { return _textValueCulture; }
            set { _textValueCulture = value; }
        }
        #endregion

        #region TextValue
        /// <summary>
        /// Value the value of this component formatted with TextValueFormat in the TextValueCulture.
        /// </summary>
        public string TextValue {
            get { return Value.ToString(TextValueFormat, TextValueCulture); }
            // The parsed number goes through the Value setter, so typed text gets the same range
            // check and parent sync as a numeric write.
            set { Value = double.Parse(value, TextValueCulture); }
        }
        #endregion
        #region TextRecommendedMinValue
        public string TextRecommendedMinValue {
            get { return RecommendedMinValue.ToString(TextValueFormat, TextValueCulture); }
        }
        #endregion
        #region TextRecommendedMaxValue
        public string TextRecommendedMaxValue {
            get { return RecommendedMaxValue.ToString(TextValueFormat, TextValueCulture); }
        }
        #endregion

        #region GradientStops
        private GradientStopCollection _gradientStops;
        public GradientStopCollection GradientStops {
            get {
                // gradient stops are only needed for displaying and are calculated on demand.
                if (_gradientStops == null && Parent != null) {
                    double range;
                    range = RecommendedMaxValue - RecommendedMinValue;
                    // Capacity is the step count plus a margin for the first and clamped last
                    // stops. For the default 0 to 1 range with a step of 0.01, that is 100 + 3 =
                    // 103.
                    int steps = ((int)(range / SmallChange))+3;
                    _gradientStops = new GradientStopCollection(steps);
                    // The bound of RecommendedMaxValue + SmallChange lets one pass overshoot the
                    // maximum so that the end of the range is always sampled.
                    for (double value = RecommendedMinValue; value < RecommendedMaxValue+SmallChange; value += SmallChange) {
                        // An overshooting pass is clamped to the maximum. For a range of 0 to 1
                        // with a step of 0.3, the values are about 0, 0.3, 0.6 and 0.9, and then
                        // 1.2 becomes 1.0, so the last stop sits at offset 1.
                        if (value > RecommendedMaxValue) value = RecommendedMaxValue;
                        // The parent computes the color this component would give at this value
                        // while every sibling keeps its current value.
                        Color color = Parent.GetColor(this, value);
                        // The value is mapped to a gradient offset between 0 and 1. For example,
                        // 0.6 in a range of 0 to 1 gives 0.6, and 180 in a range of 0 to 360 gives
                        // 0.5.
                        double offset = (value - RecommendedMinValue) / range;
                        _gradientStops.Add(new GradientStop(color, offset));
                    }
                }
                return _gradientStops;
            }
        }
        #endregion

        #region Parent
        private ColorComponentizer _parent;
        /// <summary>
        /// Parent ColorComponentizer
        /// </summary>
        public ColorComponentizer Parent {
            get { return _parent; }
            // Only ColorComponentCollection assigns this as items are attached or detached.
            internal set {
                _parent = value;
            }
        }
        #endregion

        #region Component
        /// <summary>
        /// Set only by the IColorComponent constructor. Converters compare it with known component
        /// instances to tell which channel changed.
        /// </summary>
        private IColorComponent _component;
        /// <summary>
        /// If this ColorComponentModel was created with an IColorComponet instance
        /// this references the original IColorComponent otherwise it is null.
        /// </summary>
        public IColorComponent Component {
            get { return _component; }
        }
        #endregion
        #endregion

        #region Constructors
        public ColorComponent() {
        }

        public ColorComponent(string name, object header,
            double value, double minValue, double maxValue,
            double recommendedMinValue, double recommendedMaxValue,
            double smallChange, double largeChange,
            string textValueFormat, CultureInfo textValueCulture) {

            Name = name;
            Header = header;

            // Both bounds are written straight to the fields first, so the validating setters
            // below check each bound against the final other bound rather than the defaults of 0
            // and 1. For example, a maximum of 360 set through the setter would otherwise be
            // compared with a minimum left over from before.
            _minValue = minValue;
            _maxValue = maxValue;
            MinValue = minValue;
            MaxValue = maxValue;

            RecommendedMinValue = recommendedMinValue;
            RecommendedMaxValue = recommendedMaxValue;

            // Value is set after all bounds, so it is checked against the final ranges. A value of
            // 0 equals the field default and returns early without notifying.
            Value = value;

            SmallChange = smallChange;
            LargeChange = largeChange;

            TextValueFormat = textValueFormat;
            TextValueCulture = textValueCulture;
        }

        /// <summary>
        /// Step sizes are derived from the recommended range: 1/100 of it for SmallChange and 1/10
        /// for LargeChange. A range of 0 to 360 gives 3.6 and 36.
        /// </summary>
        public ColorComponent(string name, object header,
            double value, double minValue, double maxValue,
            double recommendedMinValue, double recommendedMaxValue,
            string textValueFormat, CultureInfo textValueCulture)
            : this(name, header,
                value, minValue, maxValue,
                recommendedMinValue , recommendedMaxValue,
                (recommendedMaxValue - recommendedMinValue) / 100,
                (recommendedMaxValue - recommendedMinValue) / 10,
                textValueFormat, textValueCulture)
        { }

        /// <summary>
        /// The recommended range falls back to the hard range.
        /// </summary>
        public ColorComponent(string name, object header,
            double value, double minValue, double maxValue,
            string textValueFormat, CultureInfo textValueCulture)
            : this(name, header,
                value, minValue, maxValue,
                minValue, maxValue, textValueFormat, textValueCulture)
        { }

        /// <summary>
        /// Initializes ColorComponentModel with properties from colorComponent.
        /// </summary>
        /// <param name="colorComponent"></param>
        public ColorComponent(IColorComponent colorComponent, CultureInfo textValueCulture = null)
            : this(colorComponent.Name, CreateHeader(colorComponent),
                  Convert.ToDouble(colorComponent.RecommendedMinValue), Convert.ToDouble(colorComponent.MinValue), Convert.ToDouble(colorComponent.MaxValue),
                  Convert.ToDouble(colorComponent.RecommendedMinValue), Convert.ToDouble(colorComponent.RecommendedMaxValue),
                  string.Format("F{0}", colorComponent.RecommendedDecimals),
                  textValueCulture) {
            // The initial value is the source's recommended minimum, and the text format takes its
            // precision from RecommendedDecimals, so 2 gives "F2". The source is kept for
            // converters to identify the channel.
            _component = colorComponent;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Drops the cached stops and raises GradientStops, so a binding reads the property again
        /// and the getter rebuilds the stops from the current sibling values.
        /// </summary>
        public void UpdateGradientStops() {
            _gradientStops= null;
            OnPropertyChanged("GradientStops");
        }
        protected virtual void OnPropertyChanged(string propertyName) {
            if (PropertyChanged!=null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Builds a horizontal header with the component name in bold, followed by its description.
        /// </summary>
        private static object CreateHeader(IColorComponent colorComponent) {
            StackPanel header = new StackPanel() { Orientation = Orientation.Horizontal };
            //Name
            TextBlock txtBlockName = new TextBlock();
            txtBlockName.Text = colorComponent.Name;
            txtBlockName.FontWeight = FontWeights.Bold;
            header.Children.Add(txtBlockName);
            //Description
            TextBlock txtBlockDesc = new TextBlock();
            // The leading space separates the description from the bold name, since the StackPanel
            // adds no spacing.
            txtBlockDesc.Text = " " + colorComponent.Description;
            header.Children.Add(txtBlockDesc);

            return header;
        }
    }
}
