/*
 * Contract pairing a settable name with an untyped object value for report filtering.
 */
namespace LorsaRa.UI.WPF.Reports
{
	public interface IReportFilterData
	{
		string Name { get; set; }
		object Value { get; set; }
	}
}
