using LorsaRa.Common;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.Qualities;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// View model for an <see cref="UpDown"/> or a quality based up down.
    /// </summary>
    /// <typeparam name="T">The type of the model.</typeparam>
    public abstract class UpDownViewModel<T> : SimpleViewModelBase<T>
    {
        /// <summary>
        /// The step change per quality.
        /// </summary>
        public static readonly Dictionary<Guid, T> QualityContextIdToStep = new Dictionary<Guid, T>();
        
        private string _stringFormat;
        private string _formatedValue;
        private Thickness _textBoxPadding;
        private T _step;
        private bool _handlesEnter;
        private Visibility _upDownButtonsVisibility;

        private static readonly KeyGesture _gesture = new KeyGesture(Key.Enter);

        /// <summary>
        /// Method to add 2 values.
        /// </summary>
        /// <param name="first">The first value.</param>
        /// <param name="second">The second value.</param>
        /// <returns>The sum.</returns>
        protected abstract T AddValues(T first, T second);

        /// <summary>
        /// Method to subtract 2 values.
        /// </summary>
        /// <param name="first">The first value.</param>
        /// <param name="second">The second value.</param>
        /// <returns>The difference.</returns>
        protected abstract T SubtractValues(T first, T second);

        /// <summary>
        /// Method to try to parse a text representation of an model instance.
        /// </summary>
        /// <param name="textValue">The text to parse.</param>
        /// <param name="value">The value.</param>
        /// <returns><see langword="true"/> if parse succeeded, <see langword="false"/> otherwise.</returns>
        protected abstract bool TryParse(string textValue, out T value);

        /// <summary>
        /// Constructs a new <see cref="UpDownViewModel{T}"/>.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="formatedValue">The formated value.</param>
        protected UpDownViewModel(T model, string formatedValue) : base(model)
        {
            _handlesEnter = true;
            _upDownButtonsVisibility = Visibility.Collapsed;
            _formatedValue = formatedValue;
            // Both constructors must set the same defaults, since the parameterless path does not
            // chain to the other one.
            NavigationConfiguration.NavigationType = NavigationType.Self;
        }

        /// <summary>
        /// Constructs a new <see cref="UpDownViewModel{T}"/>.
        /// </summary>
        /// <param name="formatedValue">The formated value.</param>
        protected UpDownViewModel(string formatedValue)
        {
            _handlesEnter = true;
            _upDownButtonsVisibility = Visibility.Collapsed;
            _formatedValue = formatedValue;
            NavigationConfiguration.NavigationType = NavigationType.Self;
        }

        /// <summary>
        /// Gets or sets the step.
        /// </summary>
        public T Step
        {
            get
            {
                return _step;
            }
            set
            {
                // Assumes a non-null _step; for reference type arguments, Equals on the default
                // null would throw.
                base.SetValue(nameof(Step), !_step.Equals(value), value, ref _step, true);
            }
        }

        /// <summary>
        /// Gets or sets whether or not this up down control should
        /// handle the enter button.
        /// </summary>
        public bool HandlesEnter
        {
            get
            {
                return _handlesEnter;
            }
            set
            {
                base.SetValue(nameof(HandlesEnter), !(_handlesEnter == value), value, ref _handlesEnter, true);
            }
        }

        /// <summary>
        /// Gets or sets the visual state of up down buttons.
        /// </summary>
        public Visibility UpDownButtonsVisibility
        {
            get
            {
                return _upDownButtonsVisibility;
            }
            set
            {
                base.SetValue(nameof(UpDownButtonsVisibility), !(_upDownButtonsVisibility == value), value, ref _upDownButtonsVisibility, true);
            }
        }

        /// <summary>
        /// Gets or sets the padding of the associated text box.
        /// </summary>
        public Thickness TextBoxPadding
        {
            get
            {
                return _textBoxPadding;
            }
            set
            {
                base.SetValue(nameof(TextBoxPadding), _textBoxPadding != value, value, ref _textBoxPadding, true);
            }
        }

        /// <summary>
        /// Gets or sets the formated value.
        /// </summary>
        public string FormatedValue
        {
            get
            {
                return _formatedValue;
            }
            set
            {
                base.SetValue(nameof(FormatedValue), _formatedValue != value, value, ref _formatedValue, true);
            }
        }

        /// <summary>
        /// Gets or sets the string format.
        /// </summary>
        public string StringFormat
        {
            get
            {
                return _stringFormat;
            }
            set
            {
                base.SetValue(nameof(StringFormat), _stringFormat != value, value, ref _stringFormat, true);
            }
        }

        /// <summary>
        /// Converts (if necessary) the difference value to the quality.
        /// </summary>
        /// <param name="quality">The quality.</param>
        /// <param name="displayQuality">The display quality.</param>
        /// <param name="step">The difference value.</param>
        /// <returns>The converted difference value.</returns>
        public static double ConvertStep(IQuality<double> quality, IQuality<double> displayQuality, double step)
        {
            // Convert the step
            if (quality is null || displayQuality is null)
                return step;

            // Conversion only happens between two Quality<double> instances with different ids;
            // any other pairing returns the step unchanged.
            if (quality.Id != displayQuality.Id && quality is Quality<double> qual && displayQuality is Quality<double> displayQual)
            {
                // Convert
                step = step.Convert(
                    qual.Difference(null, null, 0),
                    displayQual.Difference(null, null, 0));
            }

            return step;
        }

        /// <inheritdoc />
        protected override void InitCommands()
        {
            Commands.Add<KeyEventArgs>(OnTextBoxKeyDown, null, "TextBoxKeyDown", "TextBoxKeyDown", null);
            Commands.Add(OnUp, null, "Up", null, null);
            Commands.Add(OnDown, null, "Down", null, null);
        }

        /// <inheritdoc />
        protected override void OnModelChanged(T newValue, T oldValue)
        {
            // Setting FormatedValue here goes back through DoOnPropertyChanged and parses the text
            // into Model again, so a lossy StringFormat can round the model. For example, with
            // format "0.0", 1.26 becomes "1.3" and the model becomes 1.3.
            base.OnModelChanged(newValue, oldValue);
            // Format
            if (!string.IsNullOrEmpty(StringFormat) && Model is IFormattable formattable)
                FormatedValue = formattable.ToString(StringFormat, System.Globalization.CultureInfo.CurrentCulture);
            else
                FormatedValue = Model.ToString();
        }

        private void OnUp()
        {
            AddDifference(Step);
        }

        private void OnDown()
        {
            SubtractDifference(Step);
        }

        private void OnTextBoxKeyDown(KeyEventArgs e)
        {
            var step = Step;

            // A step equal to default(T) means stepping is disabled, so the arrow keys are left
            // for the text box to handle.
            if (!step.Equals(default(T)))
            {
                // Handle up/down keys
                if (e.Key == Key.Up)
                {
                    OnUp();
                    e.Handled = true;
                }
                else if (e.Key == Key.Down)
                {
                    OnDown();
                    e.Handled = true;
                }
            }

            // Handle enter if requested
            if (_gesture.Matches(this, e))
            {
                // The model is captured before the binding is pushed so we can tell whether Enter
                // actually changed the value.
                var oldValue = Model;
                // Pushes the typed text to the source right away instead of waiting for the
                // binding's normal update trigger.
                UpdateBinding(e.OriginalSource as TextBox);

                // Enter is marked handled only when it changed the value, so an Enter that changes
                // nothing still reaches outer handlers such as a default button.
                if (HandlesEnter && !Equals(oldValue, Model))
                    e.Handled = true;
            }
        }

        private void AddDifference(T difference)
        {
            Model = AddValues(Model, difference);
        }

        private void SubtractDifference(T difference)
        {
            Model = SubtractValues(Model, difference);
        }

        private void UpdateBinding(TextBox textBox)
        {
            if (textBox is null)
                return;

            // Only the TextValue binding of TextBoxWithDefaultValue is updated; other text boxes,
            // or ones without that binding, are ignored.
            var bindingExpression = BindingOperations.GetBindingExpression(textBox, TextBoxWithDefaultValue.TextValueProperty);

            if (bindingExpression != null)
                bindingExpression.UpdateSource();
        }

        /// <inheritdoc />
        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (propertyName == nameof(Step))
            {
                UpdateFromStep();
            }
            else if (propertyName == nameof(FormatedValue) && TryParse(newValue as string, out T value))
            {
                Model = value;
            }
        }

        private void UpdateFromStep()
        {
            var step = Step;

            // A step of zero collapses the buttons and removes the right padding that was reserved
            // for them.
            if (step.Equals(default(T)))
            {
                UpDownButtonsVisibility = Visibility.Collapsed;
                TextBoxPadding = new Thickness();
            }
            else
            {
                UpDownButtonsVisibility = Visibility.Visible;
                // The 15-unit right padding keeps the typed text clear of the up/down buttons.
                TextBoxPadding = new Thickness(0, 0, 15, 0);
            }
        }
    }
}
