using System.Windows.Documents.Serialization;

namespace LorsaRa.UI.WPF.Reports
{
	/// <summary>
	/// Progress of printing a report: the pages written of the pages of the current report.
	/// </summary>
	public class ReportCancelProgressViewModel : SerializerWriterCancelProgressViewModel
	{
		protected override int ComputeProgressPercentage(WritingProgressChangedEventArgs e)
		{
			int pageCount = Report.Current?.Template?.PageCount ?? 0;
			if (pageCount <= 0 || e.WritingLevel != WritingProgressChangeLevel.FixedPageWritingProgress)
				return base.ComputeProgressPercentage(e);
			return System.Math.Min(100, e.Number * 100 / pageCount);
		}
	}
}
