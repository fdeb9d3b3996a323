/*
 * A flow-document section that lists a unit's user requests, one paragraph per text. It registers
 * itself with the report on construction. The report's ready callback then fills its blocks from
 * the UnitData dependency property, while the page connect and disconnect callbacks do nothing.
 */
using LorsaRa.UI.WPF.Reports;
using AlvoNor.Core.Project;
using System.Windows;
using System.Windows.Documents;

namespace AlvoNor.Core.WPF.Report
{
    public class CustomerRequestsSection : Section, IReportControl
    {
        public static readonly DependencyProperty UnitDataProperty = DependencyProperty.Register("UnitData", typeof(UnitData), typeof(CustomerRequestsSection), new PropertyMetadata(null));

        public CustomerRequestsSection()
        {
            LorsaRa.UI.WPF.Reports.Report.AddReportControl(this);
        }

        public UnitData UnitData
        {
            get { return (UnitData)GetValue(UnitDataProperty); }
            set { SetValue(UnitDataProperty, value); }
        }

        public void OnFlowDocumentReady()
        {
            // With no unit data or no request list the section stays empty. Each call appends
            // paragraphs to the existing blocks and does not clear them first.
            var requests = UnitData?.UserRequests;
            if (requests == null || UnitData == null)
                return;

            foreach (var text in requests)
            {
                Blocks.Add(new Paragraph(new Run(text))
                {
                    Margin = new Thickness(10.0, 2, 10.0, 2),
                    Padding = new Thickness(0.0)
                });
            }
        }

        public void OnPageConnected()
        {
            return;
        }

        public void OnPageDisconnected()
        {
            return;
        }
    }
}
