/*
 * A WPF control for choosing a page size from the PageSizeWithName entries in AvailableSizes, with
 * SelectedSize holding the plain PageSize. OnApplyTemplate binds the template's ComboBox selection
 * two-way to SelectedSize through SizeConverter, which maps between a PageSize and the matching
 * named entry. Replacing AvailableSizes, or changing a list that raises collection-change
 * notifications, makes the selector refresh the ComboBox binding, so the selection is looked up
 * again in the new list. Collection changes are watched through CollectionChangedEventManager, so
 * the list keeps only a weak link to the selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using LorsaRa.Common;
using LorsaRa.Common.Reports;
using System.Collections.Specialized;

namespace LorsaRa.UI.WPF.Reports
{
	/// <summary>
	/// Used to select the (custom) page size
	/// </summary>
	public class PageSizeSelector : Control, IWeakEventListener
	{
		#region Global variables
		public static readonly DependencyProperty SelectedSizeProperty =
			DependencyProperty.Register("SelectedSize", typeof(PageSize), typeof(PageSizeSelector));
		public static readonly DependencyProperty AvailableSizesProperty = 
			DependencyProperty.Register("AvailableSizes", typeof(IEnumerable<PageSizeWithName>), typeof(PageSizeSelector),
				new PropertyMetadata(OnAvailableSizesChanged));
		#endregion


		#region Constructor
		static PageSizeSelector()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(PageSizeSelector), 
				new FrameworkPropertyMetadata(typeof(PageSizeSelector)));
		}
		#endregion

		#region Methods
		/// <summary>
		/// Runs whenever AvailableSizes is replaced. The selector is told first, then listening
		/// moves from the old collection to the new one.
		/// </summary>
		private static void OnAvailableSizesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PageSizeSelector pageSizeSelector;
			pageSizeSelector = d as PageSizeSelector;


			// The old selection has to be matched against the new list, so the ComboBox target is
			// refreshed.
			pageSizeSelector.UpdateBinding();

			// Manage registration to collection change events
			if (e.OldValue is INotifyCollectionChanged)
				CollectionChangedEventManager.RemoveListener((INotifyCollectionChanged)e.OldValue, pageSizeSelector);
			// Only lists that raise change notifications are watched. Edits to a plain IEnumerable
			// are not seen.
			if (e.NewValue is INotifyCollectionChanged)
				CollectionChangedEventManager.AddListener((INotifyCollectionChanged)e.NewValue, pageSizeSelector);
		}

		/// <summary>
		/// Prompts a rebind on the combobox
		/// </summary>
		private void UpdateBinding()
		{
			ComboBox availableSizeOptions;

			// The ComboBox exists only once the template has been applied. Before that nothing is
			// found and the refresh is skipped.
			availableSizeOptions = Helper.FindChild<ComboBox>(this, includeThis: false);
			if (availableSizeOptions != null)
				availableSizeOptions.GetBindingExpression(Selector.SelectedItemProperty).UpdateTarget();
		}
		#endregion

		#region Properties
		public PageSize SelectedSize
		{
			get { return (PageSize)GetValue(SelectedSizeProperty); }
			set { SetValue(SelectedSizeProperty, value); }
		}

		public IEnumerable<PageSizeWithName> AvailableSizes
		{
			get { return (IEnumerable<PageSizeWithName>)GetValue(AvailableSizesProperty); }
			set { SetValue(AvailableSizesProperty, value); }
		}
		#endregion

		#region Control
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Binding to our custom properties has to be done
			// by hand since their templates are not loaded
			// yet when this is called
			FrameworkElement dummy;
			dummy = Helper.FindChild<ComboBox>(this, includeThis: false);
			dummy.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedSize") { Source = this, Mode = BindingMode.TwoWay, Converter = new SizeConverter(this) });
		}
		#endregion

		#region Nested types
		/// <summary>
		/// Class to do conversion from PageSize to the matching PageSizeWithName option
		/// </summary>
		private class SizeConverter : IValueConverter
		{
			#region Constructor
			/// <summary>
			/// The selector is held through a WeakReference, so the converter stored in the binding
			/// does not keep the selector alive.
			/// </summary>
			public SizeConverter(PageSizeSelector selector)
			{
				ValidationHelper.ValidateNonNullArgument(selector, "selector");
				_selector = new WeakReference(selector);
			}
			#endregion

			#region Properties
			private PageSizeSelector Selector
			{
				get { return _selector.Target as PageSizeSelector; }
			}
			#endregion


			#region IValueConverter
			/// <summary>
			/// Finds the first named size that Equals the incoming PageSize. Values that are not a
			/// PageSize, a collected selector, or a missing list all return the value unchanged,
			/// and a PageSize with no match gives null.
			/// </summary>
			public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
			{
				PageSizeSelector selector = Selector;

				if (value is PageSize)
				{
					if (selector != null && selector.AvailableSizes != null)
						return selector.AvailableSizes.FirstOrDefault(delegate(PageSizeWithName ps) { return ps.Equals((PageSize)value); });
				}
				return value;
			}

			public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
			{
				PageSizeWithName size;

				// Anything that is not a PageSizeWithName, including null, goes back unchanged. A
				// named entry goes back as its bare Size.
				size = value as PageSizeWithName;
				if (size == null)
					return value;
				return size.Size;
			}
			#endregion
			#region Fields
			private WeakReference _selector;
			#endregion
		}
		#endregion

		#region IWeakEventListener Members
		/// <summary>
		/// Called by CollectionChangedEventManager for each change to the watched AvailableSizes
		/// list. Returning true tells the manager that the event was handled.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			UpdateBinding();
			return true;
		}
		#endregion
	}
}
