/*
 * Tells a report binding whether the unit has a condensation unit, meaning any accessory whose
 * specification is the UU specification.
 */
using System;
using System.Linq;
using System.Windows.Data;
using AlvoNor.Core.Project;

namespace AlvoNor.Core.WPF.Report;

public class ContainsCondensationUnitConverter : IValueConverter
{
	#region Constants
	public static readonly ContainsCondensationUnitConverter Instance = new ContainsCondensationUnitConverter();
	#endregion

	#region IValueConverter
	/// <summary>
	/// Returns a boxed bool: true as soon as a matching accessory is found.
	/// </summary>
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		var unitData = value as UnitData;
		var cond = unitData.Accessories.FirstOrDefault(c => c.Specification is Products.UU.Specification);
		if (cond == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The converter is one-way; converting back always throws.
	/// </summary>
	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotImplementedException();
	}
	#endregion
}
