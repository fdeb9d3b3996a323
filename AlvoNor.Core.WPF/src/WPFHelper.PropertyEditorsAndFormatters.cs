/*
 * Private helpers for the property editors, formatters and report pages in WPFHelper. They convert
 * raw property values into display text or numbers, and create view models for water temperature,
 * circuit-count and folder-path editors. One of them limits regulator placements to what the
 * unit's regulator allows. The report-page unload handler takes apart the report view when its
 * page leaves.
 */
using System;
using System.Linq;
using System.Windows;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM;
using LorsaRa.Data;
using LorsaRa.Modelling;
using LorsaRa.Physics.WPF;
using LorsaRa.Products;
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.MVVM;
using LorsaRa.UI.WPF.Reports;
using AlvoNor.Products;
using AlvoNor.Core.Properties;
using AlvoNor.Core.Report.ProductData;
using AlvoNor.Products.G9.MINIREG;
using AlvoNor.Products.G9.DIGIREG;
using AlvoNor.Core.Report;
using LorsaRa.Common.PropertyDefinitions;
using Product = LorsaRa.Products.Product;
using LorsaRa.Products.Electrical;
using SharpDX;
using ContentPresenter = System.Windows.Controls.ContentPresenter;
using Page = System.Windows.Controls.Page;

namespace AlvoNor.Core.WPF;

public static partial class WPFHelper
{
	/// <summary>
	/// If the regulator's specification is DIGIREG or MINIREG, that specification's allowed
	/// placements are used. In every other case, including a null value or a null allowed list, all
	/// RegulatorPlacement values are returned.
	/// </summary>
	private static object GetAllowedRegulatorPlacements(object value)
	{
		Array placements = null;
		var unit = value as Product;
		if (unit != null)
		{
			Product regulator = null;
			if (unit.Specification is LorsaRa.Products.HVAC.Units.Specification unitSpecification)
			{
				regulator = unitSpecification.Regulator;
			}
			if (regulator?.Specification is AlvoNor.Products.G9.DIGIREG.Specification digiregSpecification)
			{
				placements = digiregSpecification.AllowedRegulatorPlacements;
			}
			if (regulator?.Specification is AlvoNor.Products.G9.MINIREG.Specification miniregSpecification)
			{
				placements = miniregSpecification.AllowedRegulatorPlacements;
			}
		}
		if (placements == null)
		{
			placements = Enum.GetValues(typeof(RegulatorPlacement));
		}
		return placements;
	}

	/// <summary>
	/// This differs from CreateWaterTemperatureViewModel only in setting SubtractDifference to
	/// true.
	/// </summary>
	private static IViewModel CreateWaterTemperatureViewModelWithSubtractedDifference(ViewHost host, WaterTemperatureData data)
	{
		var viewModel = new WaterTemperatureDataViewModel();
		viewModel.Model = data;
		viewModel.SubtractDifference = true;
		return viewModel;
	}

	private static IViewModel CreateWaterTemperatureViewModel(ViewHost host, WaterTemperatureData data)
	{
		var viewModel = new WaterTemperatureDataViewModel();
		viewModel.Model = data;
		viewModel.SubtractDifference = false;
		return viewModel;
	}

	/// <summary>
	/// A double is returned unchanged. A string is parsed as Celsius with the current culture and
	/// shifted by ZeroCelsius, and a second try is made after removing every "v". Anything else
	/// becomes 0.
	/// </summary>
	private static object ToKelvin(object value)
	{
		if (value is double)
		{
			return (double)value;
		}
		if (value is string text)
		{
			if (double.TryParse(text, out var celsius))
			{
				return LorsaRa.Physics.Flows.Helper.ZeroCelsius + celsius;
			}
			text = text.Replace("v", "");
			if (double.TryParse(text, out celsius))
			{
				return LorsaRa.Physics.Flows.Helper.ZeroCelsius + celsius;
			}
			return 0d;
		}
		return 0d;
	}

	/// <summary>
	/// A double passes through, and a parsable string becomes its number. Every other input, null
	/// included, becomes 0.
	/// </summary>
	private static object ToDouble(object value)
	{
		if (value is double)
		{
			return (double)value;
		}
		if (value is string text && double.TryParse(text, out var result))
		{
			return result;
		}
		return 0d;
	}

	/// <summary>
	/// The value is in seconds and is shown as whole minutes by integer division, so 90 shows as
	/// "1" plus the minute abbreviation. Zero shows as Never, and a non-int gives null.
	/// </summary>
	private static object FormatInterval(object value)
	{
		if (!(value is int))
		{
			return null;
		}
		var seconds = (int)value;
		if (seconds == 0)
		{
			return AlvoNor.Core.Properties.Resources.Never;
		}
		return $"{seconds / 60} {LorsaRa.Common.Properties.Resources.Minute_Shortcut}";
	}

	/// <summary>
	/// The evaporator is found through the nearest PropertyControl ancestor: first its Item, then
	/// the parent value of a sub-property. With no evaporator, no view model is made.
	/// </summary>
	private static IViewModel CreateNumberOfCircuitsViewModel(ViewHost host, int numberOfCircuits)
	{
		var propertyControl = LorsaRa.UI.WPF.Helper.FindParent<LorsaRa.UI.WPF.PropertyDefinitions.PropertyControl>(host);
		if (propertyControl == null)
		{
			return null;
		}
		var evaporator = propertyControl.Item as DirectEvaporatorData;
		if (evaporator == null)
		{
			evaporator = propertyControl.SubPropertyParentValue as DirectEvaporatorData;
		}
		if (evaporator == null)
		{
			return null;
		}
		var validCounts = (evaporator.Value.Container.Specification as ISpecificationWithValidDirectEvaporatorCircuitCounts)?.ValidDirectEvaporatorCircuitCounts;
		var viewModel = new NumberOfCircuitsViewModel();
		viewModel.Model = numberOfCircuits;
		// The circuit options 1–4 are enabled only for counts the container's specification lists.
		// Without such a list, the enable flags keep the view model's defaults.
		if (validCounts != null)
		{
			viewModel.OneEnabled = LorsaRa.Common.Collections.Helper.Contains<int>(validCounts, 1, null);
			viewModel.TwoEnabled = LorsaRa.Common.Collections.Helper.Contains<int>(validCounts, 2, null);
			viewModel.ThreeEnabled = LorsaRa.Common.Collections.Helper.Contains<int>(validCounts, 3, null);
			viewModel.FourEnabled = LorsaRa.Common.Collections.Helper.Contains<int>(validCounts, 4, null);
		}
		return viewModel;
	}

	/// <summary>
	/// Counts 1 to 4 map to localized words; any other value, or a non-int, is returned as it came.
	/// </summary>
	private static object FormatNumberOfCircuits(object value)
	{
		if (!(value is int))
		{
			return value;
		}
		var count = (int)value;
		if (count == 1)
		{
			return AlvoNor.Core.Properties.Resources.NumberOfCircuits_One;
		}
		if (count == 2)
		{
			return AlvoNor.Core.Properties.Resources.NumberOfCircuits_Two;
		}
		if (count == 3)
		{
			return AlvoNor.Core.Properties.Resources.NumberOfCircuits_Three;
		}
		if (count == 4)
		{
			return AlvoNor.Core.Properties.Resources.NumberOfCircuits_Four;
		}
		return value;
	}

	private static IViewModel CreateFolderPathEditorViewModel(ViewHost host, string uri)
	{
		var viewModel = new PathEditorViewModel();
		viewModel.Model = uri;
		viewModel.SelectFolderUri = true;
		return viewModel;
	}

	/// <summary>
	/// A bool chooses the supply label, true for "400 V" and false for "230 V"; other values pass
	/// through unchanged.
	/// </summary>
	private static object FormatVoltage(object value)
	{
		if (!(value is bool))
		{
			return value;
		}
		return (bool)value ? "400 V" : "230 V";
	}

	private static object FormatFanQuantity(object value)
	{
		// The value fills the localized fan-quantity format string.
		return string.Format(AlvoNor.Core.Properties.Resources.FanQuantityFormat, value);
	}

	/// <summary>
	/// When a report page unloads, the report is detached from the view model and from the page,
	/// and the report's template is cleared. The current project view model then gets focus back,
	/// and finally the report view model is cleared.
	/// </summary>
	private static void OnReportPageUnloaded(object sender, RoutedEventArgs e)
	{
		var viewModel = ((sender as Page)?.Content as ViewHost)?.ViewModel as ReportViewViewModel;
		var page = sender as Page;
		var report = viewModel?.Report;
		if (viewModel != null)
		{
			viewModel.Report = null;
			page.Content = null;
		}
		if (report != null)
		{
			report.Template = null;
		}
		var projectViewModel = AppInitialization<AlvoNorInitialization>.Instance.ProjectsViewModel.CurrentProjectViewModel as Project.ProjectViewModel;
		projectViewModel?.Focus();
		// This check guards the final Clear.
		if (viewModel == null)
		{
			return;
		}
		viewModel.Clear();
	}
}
