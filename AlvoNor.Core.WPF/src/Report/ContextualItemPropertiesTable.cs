/*
 * Builds an item's property table in which each row holds one name cell and up to two value cells.
 * The first column gets FirstColumnWidth as a star weight, and the two value columns share the
 * remainder equally. Properties are taken in pairs: the first of each pair supplies the row's name
 * cell, and both supply value cells. The finished row group is inserted where the base table's
 * generated rows begin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.UI.WPF;
using LorsaRa.UI.WPF.PropertyDefinitions;
using LorsaRa.UI.WPF.Reports;
using LorsaRa.UI.WPF.UserSettings;
using LorsaRa.Data;

namespace AlvoNor.Core.WPF.Report
{
    public class ContextualItemPropertiesTable : ItemPropertiesTable
	{
		/// <summary>
		/// Defaults to 0.5, which leaves 0.25 star for each value column.
		/// </summary>
		public static readonly DependencyProperty FirstColumnWidthProperty = DependencyProperty.Register(nameof(FirstColumnWidth), typeof(double), typeof(ContextualItemPropertiesTable), new PropertyMetadata(0.5));

		#region Properties
		public double FirstColumnWidth
		{
			get => (double)GetValue(FirstColumnWidthProperty);
			set => SetValue(FirstColumnWidthProperty, value);
		}
		#endregion

		#region ItemPropertiesTable
		protected override void GenerateContent()
		{
			var item = Item;
			var properties = ItemProperties;
			// An empty table results when there is no item or no properties, and no columns are
			// added either.
			if ((item == null) || LorsaRa.Common.Collections.Helper.IsNullOrEmpty(properties)) return;

			var index = GetGeneratedRowsStartIndex();

			var controlPath = LorsaRa.UI.WPF.UserSettings.Helper.ControlPath(this);

			// Example: FirstColumnWidth 0.4 gives (1 − 0.4) / 2 = 0.3 for each value column.
			var halfColumnWidth = (1.0 - FirstColumnWidth) / 2;
			Columns.Add(new TableColumn { Width = new GridLength(FirstColumnWidth, GridUnitType.Star) });
			Columns.Add(new TableColumn { Width = new GridLength(halfColumnWidth, GridUnitType.Star) });
			Columns.Add(new TableColumn { Width = new GridLength(halfColumnWidth, GridUnitType.Star) });

			var template = PropertyTemplate;

			var rowGroup = new TableRowGroup();
			TableRow tableRow = null;
			var propertyIndex = 0;
			var columnCount = 2;
			foreach (var property in properties)
			{
				var metadata = property.Metadata;

				// Only the first property of a pair writes a name cell; the second property's name
				// is never shown.
				if (propertyIndex == 0)
				{
					tableRow = new TableRow();
					// Without a PropertyTemplate, the name cell shows text from the property name
					// and its metadata; with one, the template renders the property itself.
					if (template == null)
					{
						var text = LorsaRa.Common.PropertyDefinitions.Helper.NameWithMetadata(property, Item, controlPath);
						tableRow.Cells.Add(SetupCellWithContent(CreateCell(property.Name, metadata, true, controlPath), null, text, null, null));
					}
					else
					{
						tableRow.Cells.Add(SetupCellWithContent(CreateCell(property.Name, metadata, true, controlPath), template, property, null, null));
					}
				}

				var value = LorsaRa.UI.WPF.PropertyDefinitions.Helper.GetPropertyValue(property, item, controlPath, true, null);
				// The paragraph allocator comes from the property's metadata for this item and
				// control path, and it shapes the value cell.
				var paragraphAllocator = LorsaRa.UI.WPF.Reports.Metadata.ParagraphAllocator.GetValue(metadata, Item, controlPath);
				tableRow.Cells.Add(SetupCellWithContent(CreateCell(property.Name, metadata, false, controlPath), ValueTemplate, value, null, paragraphAllocator));

				// A row is stored after its second value cell. Example: properties P1, P2, P3 give
				// rows [P1 name, P1 value, P2 value] and [P3 name, P3 value].
				if (++propertyIndex >= columnCount)
				{
					propertyIndex = 0;
					rowGroup.Rows.Add(tableRow);
				}
			}

			// This adds a trailing row with only one value cell when the property count is odd.
			if (propertyIndex != 0)
			{
				rowGroup.Rows.Add(tableRow);
			}

			RowGroups.Insert(index++, rowGroup);
		}
		#endregion
	}
}
