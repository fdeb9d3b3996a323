/*
 * A XAML markup extension that gives a length equal to a fraction of the current report's
 * printable width, meaning the page width minus the left and right margins. The value is computed
 * once, when the markup is evaluated, from Report.Current's settings, and it is 0.0 when there is
 * no current report or no settings.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using LorsaRa.Common.Reports;


namespace LorsaRa.UI.WPF.Reports
{
	public class PageWidthPercentage : MarkupExtension
	{
		public PageWidthPercentage(Double widthRatio)
		{
			_widthRatio = widthRatio;
		}


		#region Properties
		[ConstructorArgument("widthRatio")]
		public Double WidthRatio
		{
			get { return _widthRatio; }
			set { _widthRatio = value; }
		}
		#endregion

		#region IMarkupExtension members
		public override Object ProvideValue(IServiceProvider serviceProvider)
		{
			Report report;
			report = Report.Current;
			if (report == null)
				return 0.0;
			ReportSettingsData settings;
			settings = report.ReportSettings;
			if (settings == null)
				return 0.0;

			Double pageWidth;
			pageWidth = settings.ActualPageSize.Width;
			Margin margin;
			margin = settings.PageMargin;
			pageWidth -= margin.Left + margin.Right;
			// Example: page width 800 with 50 + 50 margins and WidthRatio 0.5 gives (800 - 100) *
			// 0.5 = 350.
			return pageWidth * WidthRatio;
		}
		#endregion
		#region Fields
		private Double _widthRatio;
		#endregion
	}
}
