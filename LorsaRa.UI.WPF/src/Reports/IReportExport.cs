/*
 * Contract for a named export action that takes a whole Report and returns nothing.
 */
namespace LorsaRa.UI.WPF.Reports
{
	public interface IReportExport
	{
		string Name { get; }

		void Export(Report report);
	}
}
