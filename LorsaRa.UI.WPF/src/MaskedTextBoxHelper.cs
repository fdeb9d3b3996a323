using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// An inherited input mask (<see cref="MaskedTextProvider"/> syntax, e.g. "000-000") for the
    /// text boxes inside an element: typed or pasted text that does not fit the mask is refused.
    /// </summary>
    public static class MaskedTextBoxHelper
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.RegisterAttached(
            "Mask", typeof(string), typeof(MaskedTextBoxHelper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnMaskChanged));

        public static string GetMask(DependencyObject obj) => (string)obj.GetValue(MaskProperty);

        public static void SetMask(DependencyObject obj, string value) => obj.SetValue(MaskProperty, value);

        private static void OnMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBox textBox)
                return;
            textBox.PreviewTextInput -= OnPreviewTextInput;
            DataObject.RemovePastingHandler(textBox, OnPasting);
            if (!string.IsNullOrEmpty(e.NewValue as string))
            {
                textBox.PreviewTextInput += OnPreviewTextInput;
                DataObject.AddPastingHandler(textBox, OnPasting);
            }
        }

        private static void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !Fits((TextBox)sender, e.Text);
        }

        private static void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!(e.DataObject.GetData(typeof(string)) is string text) || !Fits((TextBox)sender, text))
                e.CancelCommand();
        }

        /// <summary>True when the text of the box with <paramref name="input"/> in place of its selection fits the mask.</summary>
        private static bool Fits(TextBox textBox, string input)
        {
            string text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, input);
            var provider = new MaskedTextProvider(GetMask(textBox));
            return provider.VerifyString(text);
        }
    }
}
