/*
 * Contract of three parameterless notifications a report control receives about page connection
 * and flow document readiness.
 */
namespace LorsaRa.UI.WPF.Reports
{
	public interface IReportControl
	{
		void OnPageConnected();
		void OnPageDisconnected();
		void OnFlowDocumentReady();
	}
}
