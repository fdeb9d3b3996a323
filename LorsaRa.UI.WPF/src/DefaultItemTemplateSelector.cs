/*
 * Adds a selectable "no item" entry to an items control. A private sentinel object is appended
 * after the real items in a CompositeCollection, and the selector gives that sentinel its own
 * template. SelectedItemConverter maps a null selection to the sentinel and back.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LorsaRa.UI.WPF
{
	public class DefaultItemTemplateSelector : DataTemplateSelector
	{
		/// <summary>
		/// Compared by reference, so no real item can be mistaken for it.
		/// </summary>
		private static readonly object DefaultItem = new object();

		public static readonly IValueConverter ItemsSourceConverter = new CollectionWithDefaultItemConverter();
		public static readonly IValueConverter SelectedItemConverter = new DefaultItemConverter();

		private DataTemplate _defaultItemTemplate;

		public DefaultItemTemplateSelector(DataTemplate defaultItemTemplate)
		{
			_defaultItemTemplate = defaultItemTemplate;
		}

		/// <summary>
		/// Builds a TextBlock template that shows the given fixed text.
		/// </summary>
		public DefaultItemTemplateSelector(string text)
		{
			_defaultItemTemplate = Helper.CreateTemplate<TextBlock>();
			_defaultItemTemplate.VisualTree.SetValue(TextBlock.TextProperty, text);
		}

		public static CompositeCollection AddDefaultItem(IEnumerable collection)
		{
			var result = new CompositeCollection();
			result.Add(new CollectionContainer { Collection = collection });
			// The sentinel goes after the container, so it is always the last entry.
			result.Add(DefaultItem);
			return result;
		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (item == DefaultItem)
			{
				return _defaultItemTemplate;
			}
			// Every other item gets the base result, which is null.
			return base.SelectTemplate(item, container);
		}

		private class CollectionWithDefaultItemConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value is IEnumerable)
				{
					return AddDefaultItem(value as IEnumerable);
				}
				// Non-enumerable values, including null, pass through unchanged.
				return value;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}

		private class DefaultItemConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value == null)
				{
					// A null selection shows as the sentinel; ConvertBack reverses this so the
					// source receives null again.
					return DefaultItem;
				}
				return value;
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				if (value == DefaultItem)
				{
					return null;
				}
				return value;
			}
		}
	}
}
