/*
 * Code-behind event handlers for templates and styles declared in this resource dictionary's XAML.
 * Each handler acts only on the element that raised it: it selects a tab on right-click, stretches
 * expander and tree-view headers once loaded, opens a button's context menu on click, or points a
 * menu item at the command target kept in its context menu's Tag. The handlers share no state, and
 * the Loaded ones depend on the template's visual tree already existing when they run.
 */
using System;
using LorsaRa.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorsaRa.UI.WPF
{
    public partial class GenericResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// A right mouse press on a tab selects that tab, as a left click would.
        /// </summary>
        private void OnTabItemMouseRightButtonDownSelectIt(object sender, MouseButtonEventArgs e)
        {
            (sender as TabItem).IsSelected = true;
        }

        private void OnExpanderLoadedStretchItsHeader(object sender, RoutedEventArgs e)
        {
            // The predicate accepts the first ContentPresenter with a non-null Name; stretching it
            // lets the header content fill the expander's width instead of sizing to its content.
            ContentPresenter header = Helper.FindChild(sender as DependencyObject, child => (child is ContentPresenter) && (child as ContentPresenter).Name != null, false) as ContentPresenter;
            if (header != null)
                header.HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        private void OnTreeViewItemLoadedStretchItsHeader(object sender, RoutedEventArgs e)
        {
            Grid header = Helper.FindDirectVisualChild<Grid>(sender as DependencyObject);
            if (header == null)
                return;

            // A transparent background, unlike a null one, makes the whole header row respond to
            // mouse hit-testing.
            header.Background = Brushes.Transparent;

            // Only a grid with exactly three columns is changed, so a second Loaded event finds
            // two columns and leaves the grid alone.
            if (header.ColumnDefinitions.Count == 3)
                // remove transparent column
                header.ColumnDefinitions.RemoveAt(1);
        }

        private void OnPropertiesTreeViewItemLoaded(object sender, EventArgs e)
        {
            UIElement source = sender as UIElement;

            ItemsPresenter itemsPresenter = Helper.FindChild<ItemsPresenter>(source, false);
            if (itemsPresenter != null)
                Grid.SetIsSharedSizeScope(itemsPresenter, true);

            Grid header = Helper.FindChild<Grid>(source, false);
            if (header != null)
                header.Background = Brushes.Transparent;
        }

        private void OnDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            Button source = sender as Button;
            if (source != null && source.ContextMenu != null)
                source.ContextMenu.IsOpen = true;
        }

        private void OnMenuItemLoaded(object sender, RoutedEventArgs e)
        {
            MenuItem selector = sender as MenuItem;
            ContextMenu menu = Helper.FindParent<ContextMenu>(selector);

            // The context menu's Tag holds the element that commands from its items are routed to;
            // a Tag that is not an IInputElement leaves CommandTarget null.
            selector.CommandTarget = menu.Tag as IInputElement;
        }

        private void OnReportViewDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            Button source = sender as Button;
            if (source != null && source.ContextMenu != null)
                source.ContextMenu.IsOpen = true;
        }

        private void OnReportViewMenuItemLoaded(object sender, RoutedEventArgs e)
        {
            MenuItem selector = sender as MenuItem;
            ContextMenu menu = Helper.FindParent<ContextMenu>(selector);

            selector.CommandTarget = menu.Tag as IInputElement;
        }
    }
}
