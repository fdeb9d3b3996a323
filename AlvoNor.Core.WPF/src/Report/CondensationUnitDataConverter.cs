/*
 * Builds the rows for a condensation-unit report block. From a UnitData it finds the first
 * accessory with a UU specification. It returns a list of (product, report properties, caption)
 * tuples: the condensation unit first, then the matching communication module if there is one. It
 * returns null when there is no condensation unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using AlvoNor.Core.Project;
using AlvoNor.Core.Properties;
using AlvoNor.Core.Report;
using AlvoNor.Products.Properties;
using Product = LorsaRa.Products.Product;


namespace AlvoNor.Core.WPF.Report;

public class CondensationUnitDataConverter : IValueConverter
{
	#region Constants
	public static readonly CondensationUnitDataConverter Instance = new CondensationUnitDataConverter();
	#endregion

	#region IValueConverter
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		var unitData = value as UnitData;
		var cond = unitData.Accessories.FirstOrDefault(c => c.Specification is Products.UU.Specification);
		if (cond == null)
		{
			return null;
		}

		var list = new List<Tuple<Product, LorsaRa.Common.PropertyDefinitions.IProperty[], string>>();
		// Every tuple pairs a product with the property set to print and a localized heading.
		list.Add(Tuple.Create(cond, Core.Helper.CondensationUnitReportProperties, AlvoNor.Core.Properties.Resources.CondensationUnit));

		var cus = cond.Specification as Products.UU.Specification;
		// The communication module is the first accessory whose current Type equals the type named
		// by the condensation unit's specification.
		var communicationModule = unitData.Accessories.FirstOrDefault(p => p.Type?.Current == cus.CommunicationModuleType);
		if (communicationModule != null)
		{
			list.Add(Tuple.Create(communicationModule, Core.Helper.CommunicationModuleTypeReportProperties, AlvoNor.Products.Properties.Resources.CommunicationModule));
		}

		return list;
	}

	/// <summary>
	/// This converter is one-way; converting back always throws.
	/// </summary>
	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotImplementedException();
	}
	#endregion
}
