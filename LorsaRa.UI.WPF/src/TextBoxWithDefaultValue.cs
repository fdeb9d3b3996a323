/*
 * A TextBox that keeps its real value in TextValue, separate from the displayed Text, and shows
 * DefaultText in DefaultForeground while that value is empty. User edits flow from Text to
 * TextValue in OnTextChanged and raise TextValueChanged. Outside changes to TextValue flow back
 * through OnTextValueChanged and Update. Every programmatic write to Text or TextValue is wrapped
 * in _skipChange, so the two directions never feed each other and the placeholder text never
 * becomes TextValue. Focus, load, key and mouse overrides decide when the placeholder is swapped
 * in or out.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorsaRa.UI.WPF
{
    public class TextBoxWithDefaultValue : System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty DefaultTextProperty;
        public static readonly DependencyProperty DefaultForegroundProperty;
        public static readonly DependencyProperty TextValueProperty;
        public static readonly DependencyProperty SelectAllOnFocusProperty;
        public static readonly DependencyProperty HideDefaultTextIfFocusedProperty;
        public static readonly RoutedEvent TextValueChangedEvent;

        static TextBoxWithDefaultValue()
        {
            // The event bubbles and uses the TextChangedEventHandler signature, so handlers
            // receive TextChangedEventArgs.
            TextValueChangedEvent = EventManager.RegisterRoutedEvent(nameof(TextValueChanged), RoutingStrategy.Bubble, typeof(TextChangedEventHandler), typeof(TextBoxWithDefaultValue));

            // Because DefaultText is attached and inherits, it can be set once on a container and
            // picked up by every box inside it.
            DefaultTextProperty = DependencyProperty.RegisterAttached("DefaultText", typeof(string), typeof(TextBoxWithDefaultValue), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            // TextValue is the value meant for binding; its change callback pushes outside changes
            // into Text.
            TextValueProperty = DependencyProperty.RegisterAttached("TextValue", typeof(string), typeof(TextBoxWithDefaultValue), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnTextValueChanged)));
            DefaultForegroundProperty = DependencyProperty.Register("DefaultForeground", typeof(Brush), typeof(TextBoxWithDefaultValue), new PropertyMetadata(Brushes.Gray));
            SelectAllOnFocusProperty = DependencyProperty.Register("SelectAllOnFocus", typeof(bool), typeof(TextBoxWithDefaultValue), new PropertyMetadata(false));
            HideDefaultTextIfFocusedProperty = DependencyProperty.Register("HideDefaultTextIfFocused", typeof(bool), typeof(TextBoxWithDefaultValue), new PropertyMetadata(true));
        }

        public TextBoxWithDefaultValue()
        {
            // The starting Foreground is remembered so that SetTextValue can restore it after the
            // placeholder brush has been shown.
            _cachedForegroundBrush = Foreground;
            Loaded += OnLoaded;
        }

        public event TextChangedEventHandler TextValueChanged
        {
            add { AddHandler(TextValueChangedEvent, value); }
            remove { RemoveHandler(TextValueChangedEvent, value); }
        }

        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }

        public Brush DefaultForeground
        {
            get { return (Brush)GetValue(DefaultForegroundProperty); }
            set { SetValue(DefaultForegroundProperty, value); }
        }

        public string TextValue
        {
            get { return (string)GetValue(TextValueProperty); }
            set { SetValue(TextValueProperty, value); }
        }

        public bool SelectAllOnFocus
        {
            get { return (bool)GetValue(SelectAllOnFocusProperty); }
            set { SetValue(SelectAllOnFocusProperty, value); }
        }

        public bool HideDefaultTextIfFocused
        {
            get { return (bool)GetValue(HideDefaultTextIfFocusedProperty); }
            set { SetValue(HideDefaultTextIfFocusedProperty, value); }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Focus shows TextValue; with HideDefaultTextIfFocused true, an empty value replaces
            // the placeholder with empty text.
            Update(true);

            if (SelectAllOnFocus)
                SelectAll();
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            // Leaving the box empty brings the placeholder back, while non-empty text is kept.
            if (string.IsNullOrEmpty(Text))
                Update(false);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // Ignores the Text writes made by Update, so that putting DefaultText on screen never
            // copies it into TextValue.
            if (_skipChange)
                return;

            // The flag stays set while TextValue is written, so OnTextValueChanged returns early
            // and does not call Update to rewrite the Text the user is typing.
            _skipChange = true;
            TextValue = Text;

            RaiseEvent(new TextChangedEventArgs(TextValueChangedEvent, UndoAction.None));
            _skipChange = false;

        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // When the placeholder stays visible while focused, the first key press swaps in
            // TextValue before the key is processed. Passing false makes Update skip the
            // HideDefaultTextIfFocused check.
            if (!HideDefaultTextIfFocused && Text == DefaultText)
                Update(true, false);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // This is computed before base.OnMouseDown, so it reflects focus and selection as they
            // were before this click; it is true only if the box was unfocused or its text was not
            // already all selected.
            _selectAll = (!IsFocused || !string.Equals(SelectedText, Text)) && SelectAllOnFocus;
            base.OnMouseDown(e);

            // Clicking on the placeholder puts the caret at its start.
            if (Text == DefaultText)
                CaretIndex = 0;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            // Selecting everything on mouse up replaces the caret placement that the click made.
            if (_selectAll)
                SelectAll();
        }

        private void Update(bool fromTextValue, bool checkHideDefaultTextIfFocused = true)
        {
            _skipChange = true;

            if (fromTextValue)
            {
                // Example: TextValue is empty and the box is focused. With
                // HideDefaultTextIfFocused true, value becomes true and Text is set to the empty
                // TextValue, so the placeholder disappears. With it false, the placeholder is
                // shown.
                bool value = !string.IsNullOrEmpty(TextValue);

                if (!value && IsFocused)
                {
                    if (HideDefaultTextIfFocused || !checkHideDefaultTextIfFocused)
                        value = true;
                }

                if (value)
                    SetTextValue();
                else if (string.IsNullOrEmpty(TextValue))
                    SetDefaultText();
                else
                    SetTextValue();
            }
            else
                SetDefaultText();

            _skipChange = false;
        }

        private void SetTextValue()
        {
            Text = TextValue;
            // The saved brush is restored only while the placeholder brush is still in use
            // (compared by reference), so a Foreground set elsewhere in the meantime is kept.
            if (Foreground == DefaultForeground)
                Foreground = _cachedForegroundBrush;
        }

        private void SetDefaultText()
        {
            // Returning early when the placeholder is already shown keeps _cachedForegroundBrush
            // from being overwritten with the placeholder brush.
            if (DefaultText == Text)
                return;

            _cachedForegroundBrush = Foreground;
            Text = DefaultText;
            Foreground = DefaultForeground;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing means the placeholder is applied on the first load only, not each time
            // the control re-enters the tree.
            Loaded -= OnLoaded;

            if (!IsFocused && string.IsNullOrEmpty(TextValue))
                Update(false);
        }

        private static void OnTextValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = d as TextBoxWithDefaultValue;

            // no need to proceed if update from this value
            if (editor._skipChange)
                return;

            // Emptiness is tested rather than equality, so null and "" count as the same "no
            // value".
            bool noTextValue = string.IsNullOrEmpty(e.NewValue as string);

            // we want for checking situation when textValue wasn't changed from null to "". Xaml generate exception before
            // binding completed and we should display default value even if textvalue = ""
            bool oldNoTextValue = string.IsNullOrEmpty(e.OldValue as string);

            // Update runs for any non-empty new value, or when the value changes between empty and
            // non-empty. For example, "abc" to "" shows the placeholder unless the box is focused,
            // and null to "" does nothing.
            if (!noTextValue || noTextValue != oldNoTextValue)
                editor.Update(true);
        }

        private Brush _cachedForegroundBrush;
        /// <summary>
        /// _skipChange guards against re-entry between Text and TextValue; _selectAll carries the
        /// mouse-down decision over to mouse up.
        /// </summary>
        private bool _skipChange, _selectAll;
    }
}
