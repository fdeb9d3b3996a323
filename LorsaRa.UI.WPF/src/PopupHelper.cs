using System;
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
        /// <param name="resizeEnabled">A grip in the lower right corner resizes the content.</param>
        /// <param name="background">Background of the popup (the window background when null).</param>
        /// <param name="staysOpen">False closes the popup on a click outside it.</param>
        /// <param name="closeOnEscape">The Escape key closes the popup.</param>
        /// <param name="withBorder">The content is framed by a border with the background.</param>
        public static Popup ToPopup(this UIElement content, UIElement placementTarget = null, bool resizeEnabled = false, Brush background = null,
            bool staysOpen = false, bool closeOnEscape = true, bool withBorder = true)
        {
            var popup = new Popup
            {
                PlacementTarget = placementTarget,
                StaysOpen = staysOpen,
                AllowsTransparency = true,
                Focusable = false,
            };
            UIElement child = content;
            if (resizeEnabled && content is FrameworkElement element)
            {
                var grip = new Thumb
                {
                    Width = 12,
                    Height = 12,
                    Cursor = Cursors.SizeNWSE,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Bottom,
                };
                grip.DragDelta += (s, e) =>
                {
                    element.Width = Math.Max(element.MinWidth, (double.IsNaN(element.Width) ? element.ActualWidth : element.Width) + e.HorizontalChange);
                    element.Height = Math.Max(element.MinHeight, (double.IsNaN(element.Height) ? element.ActualHeight : element.Height) + e.VerticalChange);
                };
                var grid = new Grid();
                grid.Children.Add(content);
                grid.Children.Add(grip);
                child = grid;
            }
            if (withBorder)
            {
                popup.Child = new Border
                {
                    Background = background ?? SystemColors.WindowBrush,
                    BorderBrush = SystemColors.ActiveBorderBrush,
                    BorderThickness = new Thickness(1),
                    Child = child,
                };
            }
            else
            {
                if (background != null && content is Control control)
                {
                    control.Background = background;
                }
                popup.Child = child;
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
        public static void OpenAndFocus(this Popup popup)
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
