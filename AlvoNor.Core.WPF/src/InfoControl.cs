/*
 * Shows a control only when the string form of InfoKey is a key in Core.Helper.InfoDictionary.
 * Hovering opens a tooltip, and a mouse button release opens a focused popup. Both show a
 * read-only ValueControl bound to InfoKey through InfoKeyConverter, which turns the key into its
 * dictionary description.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace AlvoNor.Core.WPF
{
    public class InfoControl : Control
    {
        public static readonly DependencyProperty InfoKeyProperty;

        static InfoControl()
        {
            // The change callback drives visibility; the overridden default style key makes the
            // theme style for InfoControl apply.
            InfoKeyProperty = DependencyProperty.Register(nameof(InfoKey), typeof(object), typeof(InfoControl), new PropertyMetadata(OnInfoKeyChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InfoControl), new FrameworkPropertyMetadata(typeof(InfoControl)));
        }

        public InfoControl()
        {
            // The tooltip appears without delay and stays for up to 60 seconds.
            ToolTipService.SetInitialShowDelay(this, 0);
            ToolTipService.SetShowDuration(this, 60_000);
            Cursor = Cursors.Hand;
            // Starts hidden until a key with a dictionary entry is assigned.
            Visibility = Visibility.Hidden;
        }

        public object InfoKey
        {
            get { return GetValue(InfoKeyProperty); }
            set { SetValue(InfoKeyProperty, value); }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // The tooltip and its ValueControl are built once, on the first hover, and then
            // reused; every later hover only reopens it.
            if (!(this.ToolTip is ToolTip))
            {
                this.ToolTip = new ToolTip()
                {
                    Content = this.SetupValueControl(),
                    StaysOpen = true,
                    PlacementTarget = this
                };
            }
            (this.ToolTip as ToolTip).IsOpen = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.ToolTip is ToolTip)
            {
                (this.ToolTip as ToolTip).IsOpen = false;
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            // Unlike the tooltip, every mouse button release builds a new ValueControl and popup.
            var popup = LorsaRa.UI.WPF.PopupHelper.ToPopup(this.SetupValueControl(), default, false, default, false, true, false);
            popup.PlacementTarget = this;
            LorsaRa.UI.WPF.PopupHelper.OpenAndFocus(popup);
        }

        private LorsaRa.UI.WPF.ValueControl SetupValueControl()
        {
            var valueControl = new LorsaRa.UI.WPF.ValueControl();
            // Binding to this control's own InfoKey keeps the shown description in step when the
            // key changes.
            valueControl.SetBinding(LorsaRa.UI.WPF.ValueControl.ValueProperty, new Binding(nameof(InfoKey)) { Source = this, Converter = InfoKeyConverter.Instance });
            valueControl.IsReadOnly = true;
            valueControl.IsReadOnlyValue = true;
            valueControl.IsReadOnlyValueAccess = true;
            return valueControl;
        }

        /// <summary>
        /// A null key, or one missing from InfoDictionary, hides the control. Hidden rather than
        /// Collapsed keeps its layout space.
        /// </summary>
        private static void OnInfoKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as InfoControl;
            if (e.NewValue == null)
            {
                control.Visibility = Visibility.Hidden;
                return;
            }
            var description = Core.Helper.InfoDictionary.ContainsKey(e.NewValue.ToString());
            if (description)
            {
                control.Visibility = Visibility.Visible;
            }
            else
            {
                control.Visibility = Visibility.Hidden;
            }
        }

        public class InfoKeyConverter : IValueConverter
        {
            public static readonly InfoKeyConverter Instance = new InfoKeyConverter();
            /// <summary>
            /// Returns null for a null value or for a key that has no entry, because TryGetValue
            /// leaves description at its default. The conversion is one-way.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                {
                    return null;
                }
                var key = value.ToString();
                Core.Helper.InfoDictionary.TryGetValue(key, out var description);
                return description;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }


}
