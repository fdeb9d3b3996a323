/*
 * A button whose caption is the View resource string; clicking it builds a popup element from Tag
 * and opens it, resizable, centered over the application's main window. Subclasses override
 * CreatePopup to choose what the popup shows.
 */
using LorsaRa.Common.Properties;
using LorsaRa.UI.WPF;
using System.Windows;
using System.Windows.Controls;

namespace AlvoNor.Core.WPF
{
    public class DetailPopupButton : Button
    {
        public DetailPopupButton()
        {
            Padding = new Thickness(5, 0, 5, 0);
            Content = new TextBlock { Text = LorsaRa.Common.Properties.Resources.View };
        }
        protected override void OnClick()
        {
            base.OnClick();

            var element = CreatePopup();
            // An override that returns null makes the click open nothing.
            if (element != null)
            {
                var popup = element.ToPopup(null, resizeEnabled: true);
                popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
                // The popup is centered on the main window, not on the button.
                popup.PlacementTarget = Application.Current.MainWindow;
                popup.OpenAndFocus();
            }
        }

        protected virtual FrameworkElement CreatePopup()
        {
            return new ValueControl { IsReadOnly = true, IsReadOnlyValueAccess = true, Value = Tag };
        }
    }
}
