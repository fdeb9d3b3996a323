/*
 * Handles events from controls in the shared templates: it opens drop-down menus, stretches
 * expander headers, turns double-clicks into view-model commands fired by name on the parent view
 * host, moves a report to pages showing a clicked item, resets an axonometric 3D camera and starts
 * notification timers. The only shared state is the pair of right-button positions, written on
 * mouse down and up and read when the 3D container's context menu opens, so that check relies on
 * those two events coming first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Modelling.WPF.Scene;
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.MVVM;
using LorsaRa.UI.WPF.PropertyDefinitions;
using LorsaRa.UI.WPF.Reports;

namespace AlvoNor.Core.WPF
{
    // ReSharper disable once UnusedMember.Global
    public partial class GenericResourceDictionary
    {
        private void OnDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.ContextMenu != null)
            {
                button.ContextMenu.IsOpen = true;

                // A context menu lives in its own popup and does not inherit the button's
                // DataContext, so it is copied over to let the menu's bindings reach the button's
                // data.
                button.ContextMenu.DataContext = button.DataContext;
            }
        }

        private void OnExpanderLoadedStretchItsHeader(object sender, RoutedEventArgs e)
        {
            // Takes the first named ContentPresenter below the expander as its header and
            // stretches it so the header content can use the full width; if none is found, nothing
            // changes.
            if (LorsaRa.UI.WPF.Helper.FindChild(sender as DependencyObject, child => child is ContentPresenter && ((ContentPresenter)child).Name != null, false) is ContentPresenter header)
                header.HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        private void OnPropertyTableDoubleClicked(object sender, RoutedEventArgs e)
        {
            // Runs the command named "Finish" on the view host found above the table.
            LorsaRa.UI.WPF.MVVM.Helper.FireCommandOnParentViewHost<object>(sender as DependencyObject, "Finish");
        }

        private void OnAddPropertyTableDoubleClicked(object sender, RoutedEventArgs e)
        {
            // Double-clicking a row in the add component table runs the "Add" command of its view
            // model (NewComponentViewModel), which has no "Finish".
            LorsaRa.UI.WPF.MVVM.Helper.FireCommandOnParentViewHost<object>(sender as DependencyObject, "Add");
        }

        private void OnButtonDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            LorsaRa.UI.WPF.MVVM.Helper.FireCommandOnParentViewHost<object>(sender as DependencyObject, "GoNext");
        }

        private void OnReportSettingsItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement frameworkElement)
            {
                // The element's DataContext supplies the report item and its Tag the report view
                // model; navigation happens only when both are present.
                var reportSettingsItem = ((FrameworkElement)sender).DataContext as Core.Report.Item;
                var reportViewViewModel = frameworkElement.Tag as ReportViewViewModel;

                if (reportSettingsItem != null && reportViewViewModel != null)
                    NavigateToItem(reportSettingsItem, reportViewViewModel);
            }
        }

        private void OnPropertyTableLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is not PropertyTable propertyTable)
                return;

            var pageTwoData = LorsaRa.UI.WPF.Helper.FindParent<AlvoNor.Core.WPF.Project.Wizards.NewUnitWizard.PageTwoEditor>(propertyTable)?.PageTwoData;

            // Preselects the first row, or sets null when the table has no items.
            var selectedItem = LorsaRa.Common.Collections.Helper.FirstOrDefault<object>(propertyTable.Items, null);

            propertyTable.SelectedItem = selectedItem;

            if (
                pageTwoData.PageOneData.UnitCategory == Core.Project.Wizards.Category.RecuperationUnit ||
                pageTwoData.PageOneData.UnitCategory == Core.Project.Wizards.Category.InletUnit
            )
            {
                // For recuperation and inlet units, each row's background comes from a converter
                // fed both the row's own item (the empty Binding) and the table's whole
                // ItemsSource.
                var style = new Style(typeof(DataGridRow));

                var multiBinding = new MultiBinding();
                multiBinding.Converter = Core.WPF.Project.Wizards.NewUnitWizard.PageTwoEditor.RowBackgroundConverter.Instance;
                multiBinding.Bindings.Add(new Binding());
                multiBinding.Bindings.Add(new Binding("ItemsSource") { Source = propertyTable });

                style.Setters.Add(new Setter() { Property = Control.BackgroundProperty, Value = multiBinding });

                propertyTable.RowStyle = style;
            }
        }

        private void NavigateToItem(Core.Report.Item item, ReportViewViewModel? reportViewViewModel)
        {
            var template = reportViewViewModel?.Report?.Template;
            if (template == null)
                return;

            var pageIndexToDataContext = template.PageIndexToDataContexts;
            if (pageIndexToDataContext.Count == 0)
                return;

            // Scans pages in ascending key order, with keys zero-based and page numbers one-based.
            // The first matching page is kept as a fallback, and the scan stops at the first match
            // after the current page, so repeated clicks cycle through occurrences. Example: with
            // matches on keys 1 and 4, current page 2 gives page 5, and current page 5 wraps back
            // to page 2.
            var targetPageIndex = -1;
            foreach (var kvPair in pageIndexToDataContext.OrderBy(i => i.Key))
            {
                bool found = kvPair.Value.OfType<Core.Report.DataItem>().Any(i => i.DataTemplateId == item.Id);
                if (!found)
                    continue;

                if (targetPageIndex == -1)
                    targetPageIndex = kvPair.Key + 1;

                if (kvPair.Key + 1 > reportViewViewModel!.CurrentPageNumber)
                {
                    targetPageIndex = kvPair.Key + 1;
                    break;
                }
            }

            // -1 means no page holds a data item from this template item, so no message is sent.
            if (targetPageIndex > -1)
            {
                CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Send(CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default, new GoToReportPageMessage(targetPageIndex));
            }
        }

        private void UnCheckableToggleButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var viewer3d = (sender as UnCheckableToggleButton)?.Tag as SceneViewer3D;
            if (viewer3d == null)
                return;

            // Only in the axonometric view is the camera set back to the normalized (1,-1,1)
            // direction with E2, and then the overlay and trackball centre are refreshed. Being a
            // preview handler, it runs even when the button is already checked and its click is
            // ignored.
            if (viewer3d.SceneView == AlvoNor.Products.CameraView.Axonometric)
            {
                viewer3d.PerspectiveCamera?.SetView(new Vector3(1, -1, 1).Normalized, Vector3.E2);

                viewer3d.UpdateOverlay(true);
                viewer3d.UpdateTrackballCenter();
            }
        }

        private Point _positionDown;
        private Point _positionUp;

        private void OnSingleRenderWindowContainer3DPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Both points start equal, so if no release is recorded the distance stays zero and
            // the menu opens.
            if (sender is SingleRenderWindowContainer3D)
                _positionUp = _positionDown = e.GetPosition(sender as SingleRenderWindowContainer3D);
        }

        private void OnSingleRenderWindowContainer3DPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is SingleRenderWindowContainer3D)
                _positionUp = e.GetPosition(sender as SingleRenderWindowContainer3D);
        }

        private void OnSingleRenderWindowContainer3DContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // A right-drag of more than 10 units on either axis is treated as a drag rather than a
            // click, so the menu is cancelled and mouse events are re-enabled. Example: down
            // (100,100) and up (115,102) give dx 15, so no menu opens.
            if (System.Math.Abs(_positionDown.X - _positionUp.X) > 10.0 || System.Math.Abs(_positionDown.Y - _positionUp.Y) > 10.0)
            {
                e.Handled = true;

                (sender as SingleRenderWindowContainer<LorsaRa.Math.LinearAlgebra.Vector3>)!.EnableMouseEvents();
            }
        }

        /// <summary>
        /// A notification is shown: its timer starts, so it leaves the list ten seconds later. The
        /// list's Tag carries the unit's notifications manager.
        /// </summary>
        private void OnNotificationLoaded(object sender, RoutedEventArgs e)
        {
            // Nothing starts unless the element's ItemsControl has a notifications manager as its
            // Tag; the container's DataContext identifies the notification.
            if (sender is FrameworkElement container && ItemsControl.ItemsControlFromItemContainer(container)?.Tag is Core.Notifications.Manager manager)
                manager.StartTimer(container.DataContext);
        }
    }
}
