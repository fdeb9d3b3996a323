/*
 * Carries the Report involved in a print event.
 */
namespace LorsaRa.UI.WPF.Reports
{
	#region Class PrintEventArgs
	public class PrintEventArgs
	{
		public PrintEventArgs(Report report)
		{
			_report = report;
		}

		#region Properties
		public Report Report
		{
			get { return _report; }
		}
		#endregion

		#region Fields
		private Report _report;
		#endregion
	}
	#endregion
}
