/*
 * Combo box for water mixing valves that orders its items with EsuComparer and shortens the item
 * list the base class builds.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Products;
using System.Collections.Generic;

namespace AlvoNor.Core.WPF
{
	public class WaterMixingValveCombobox : ComboBoxWithDataSource
	{
		public WaterMixingValveCombobox()
		{
			ItemComparer = AlvoNor.Products.Helper.EsuComparer;
		}

		protected override IList<object> CreateItemsSource(List<Product> items, out int indexOfSelectedItem)
		{
			IList<object> itemsSource = base.CreateItemsSource(items, out indexOfSelectedItem);

			// The selected item is saved before RemoveToEnd(4) and looked up again afterwards; if
			// it was removed, IndexOf returns -1.
			object originalSelectedItem = itemsSource[indexOfSelectedItem];
			itemsSource.RemoveToEnd(4);
			indexOfSelectedItem = itemsSource.IndexOf(originalSelectedItem);

			return itemsSource;
		}
	}
}
