/*
 * Carries a target page number through the messenger to the report viewers registered for it.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace LorsaRa.UI.WPF.Reports
{
    public class GoToReportPageMessage : ValueChangedMessage<int>
    {
        public GoToReportPageMessage(int pageNumber) : base (pageNumber)
        {
        }
    }
}
