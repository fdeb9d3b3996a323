using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Makes popups that show a content, and opens them with the focus in the content.
    /// </summary>
    public static class PopupHelper
    {
        /// <summary>
        /// A closed popup with <paramref name="content"/>, placed at <paramref name="placementTarget"/>.
        /// </summary>
        /// <param name="staysOpen">False closes the popup on a click outside it.</param>
        /// <param name="background">Background of the popup (the window background when null).</param>
        /// <param name="closeOnClick">A click in the popup closes it.</param>
        /// <param name="closeOnEscape">The Escape key closes the popup.</param>
        /// <param name="withBorder">The content is framed by a border with the background.</param>
        public static Popup ToPopup(this UIElement content, UIElement placementTarget, bool staysOpen, Brush background,
            bool closeOnClick, bool closeOnEscape, bool withBorder)
        {
            var popup = new Popup
            {
                PlacementTarget = placementTarget,
                StaysOpen = staysOpen,
                AllowsTransparency = true,
                Focusable = false,
            };
            if (withBorder)
            {
                popup.Child = new Border
                {
                    Background = background ?? SystemColors.WindowBrush,
                    BorderBrush = SystemColors.ActiveBorderBrush,
                    BorderThickness = new Thickness(1),
                    Child = content,
                };
            }
            else
            {
                if (background != null && content is Control control)
                {
                    control.Background = background;
                }
                popup.Child = content;
            }
            if (closeOnClick)
            {
                popup.PreviewMouseLeftButtonUp += (s, e) => popup.IsOpen = false;
            }
            if (closeOnEscape)
            {
                popup.PreviewKeyDown += (s, e) =>
                {
                    if (e.Key == Key.Escape)
                    {
                        popup.IsOpen = false;
                        e.Handled = true;
                    }
                };
            }
            return popup;
        }

        /// <summary>Opens the popup and moves the focus to the first focusable element of its content.</summary>
        public static void OpenAndFocus(Popup popup)
        {
            LorsaRa.Common.ValidationHelper.ValidateNonNullArgument(popup, nameof(popup));
            popup.IsOpen = true;
            popup.Dispatcher.BeginInvoke(DispatcherPriority.Input, new System.Action(() =>
            {
                if (popup.Child is UIElement child && !child.Focus())
                {
                    child.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                }
            }));
        }
    }
}
