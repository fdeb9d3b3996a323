using System.Windows;
using System.Windows.Controls.Primitives;

namespace AlvoNor.Core.WPF
{
    /// <summary>
    /// A toggle button that by default cannot be switched off by clicking once it is checked, so it
    /// stays on.
    /// </summary>
    public class UnCheckableToggleButton : ToggleButton
    {
        public static readonly DependencyProperty IsUncheckableProperty = DependencyProperty.Register(
            "IsUncheckable", typeof(bool), typeof(UnCheckableToggleButton), new PropertyMetadata(true));

        public bool IsUncheckable
        {
            get { return (bool)GetValue(IsUncheckableProperty); }
            set { SetValue(IsUncheckableProperty, value); }
        }

        protected override void OnClick()
        {
            // do not fire OnClick event if toggle button is Checked and Uncheckable is set to true
            if (IsUncheckable && IsChecked.HasValue && IsChecked.Value)
            {
                // Returning before base.OnClick skips both the toggle and the Click event, so a
                // checked button stays checked.
                return;
            }

            base.OnClick();
        }
    }
}
