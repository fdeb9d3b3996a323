/*
 * A page viewer that jumps to the page carried by any GoToReportPageMessage, copies its master
 * page number into a ReportViewViewModel data context, and marks mouse-wheel events handled.
 */
using System.Windows.Controls;

using LorsaRa.UI.WPF.UserSettings;

using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Windows.Input;
using System.Windows;

namespace LorsaRa.UI.WPF.Reports
{
    public class FlowDocumentPageViewerEx : FlowDocumentPageViewer
    {
        public FlowDocumentPageViewerEx()
        {
            // WeakReferenceMessenger holds the viewer weakly, so it can be collected without
            // unregistering.
            WeakReferenceMessenger.Default.Register<GoToReportPageMessage>(this, (r, m) =>
            {
                GoToPage(m.Value);
            });
        }
        protected override void OnMasterPageNumberChanged()
        {
            base.OnMasterPageNumberChanged();

            if (DataContext is ReportViewViewModel r)
                r.CurrentPageNumber = MasterPageNumber;
        }
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            // Set after the base handling so enclosing controls do not also react to the wheel.
            e.Handled = true;
        }
    }
}
