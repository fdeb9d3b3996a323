/*
 * A templated control that fills an inner ComboBox with products a DataSourceFilter loads from
 * DataSource.Instance, using the Condition and ItemComparer set on the control. The filter's
 * IsLoadingItems changes come back through the weak event manager to ReceiveWeakEvent. It keeps
 * the combo disabled while loading, then builds the list with CreateItemsSource, selects the right
 * index and detaches the filter's query until Condition changes again. CreateItemsSource may swap
 * regulator products, drops duplicates, makes sure SelectedProduct is in the list and can put a
 * text null item first. When the user picks a product, a clone of it becomes SelectedProduct, and
 * picking the null item clears it; _skipSelectedIndexChanged silences that handler while the code
 * sets the selection itself.
 */
using LorsaRa.Common;
using AlvoNor.Products;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Data;
using LorsaRa.UI.WPF;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Heater.Electric;
using AlvoNor.Core.Project;
using AlvoNor.Core.WPF.Project;

namespace AlvoNor.Core.WPF
{
	/// <summary>
	/// Implements IWeakEventListener so PropertyChangedEventManager can deliver the filter's
	/// IsLoadingItems changes without the filter holding the control alive.
	/// </summary>
	public class ComboBoxWithDataSource : Control, IWeakEventListener
	{
		/// <summary>
		/// A new condition clears the shown list and starts a fresh load through
		/// OnConditionChanged.
		/// </summary>
		public new static readonly DependencyProperty ConditionProperty = DependencyProperty.Register(nameof(Condition), typeof(ICondition<Product>), typeof(ComboBoxWithDataSource), new PropertyMetadata(OnConditionChanged));
		/// <summary>
		/// Defaults to true; its change handler is empty, so a new value only shows at the next
		/// list rebuild.
		/// </summary>
		public static readonly DependencyProperty UseNullItemProperty = DependencyProperty.Register(nameof(UseNullItem), typeof(bool), typeof(ComboBoxWithDataSource), new PropertyMetadata(true, OnUseNullItemChanged));
		/// <summary>
		/// Changing it only refreshes the enabled state; the list is not rebuilt and the combo's
		/// selection is not moved.
		/// </summary>
		public static readonly DependencyProperty SelectedProductProperty = DependencyProperty.Register(nameof(SelectedProduct), typeof(Product), typeof(ComboBoxWithDataSource), new PropertyMetadata(OnSelectedProductChanged));
		public static readonly DependencyProperty NullItemNameProperty = DependencyProperty.Register(nameof(NullItemName), typeof(string), typeof(ComboBoxWithDataSource), new PropertyMetadata(OnNullItemNameChanged));
		public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate), typeof(ComboBoxWithDataSource));
		/// <summary>
		/// Passed to the filter and also used by CreateItemsSource to re-sort after the selected
		/// product is put in.
		/// </summary>
		public static readonly DependencyProperty ItemComparerProperty = DependencyProperty.Register(nameof(ItemComparer), typeof(IComparer<Product>), typeof(ComboBoxWithDataSource), new PropertyMetadata(OnItemComparerChanged));
		/// <summary>
		/// When true, CreateItemsSource replaces regulator products to match the heater power of
		/// the selected unit.
		/// </summary>
		public static readonly DependencyProperty IsRegulatorComboboxProperty = DependencyProperty.Register(nameof(IsRegulatorCombobox), typeof(bool), typeof(ComboBoxWithDataSource), new PropertyMetadata(false));

		public ICondition<Product> Condition
		{
			get
			{
				return (ICondition<Product>)GetValue(ConditionProperty);
			}
			set
			{
				SetValue(ConditionProperty, value);
			}
		}

		public bool UseNullItem
		{
			get
			{
				return (bool)GetValue(UseNullItemProperty);
			}
			set
			{
				SetValue(UseNullItemProperty, value);
			}
		}

		public Product SelectedProduct
		{
			get
			{
				return (Product)GetValue(SelectedProductProperty);
			}
			set
			{
				SetValue(SelectedProductProperty, value);
			}
		}

		public string NullItemName
		{
			get
			{
				return (string)GetValue(NullItemNameProperty);
			}
			set
			{
				SetValue(NullItemNameProperty, value);
			}
		}

		public DataTemplate ItemTemplate
		{
			get
			{
				return (DataTemplate)GetValue(ItemTemplateProperty);
			}
			set
			{
				SetValue(ItemTemplateProperty, value);
			}
		}

		public IComparer<Product> ItemComparer
		{
			get
			{
				return (IComparer<Product>)GetValue(ItemComparerProperty);
			}
			set
			{
				SetValue(ItemComparerProperty, value);
			}
		}

		public bool IsRegulatorCombobox
		{
			get
			{
				return (bool)GetValue(IsRegulatorComboboxProperty);
			}
			set
			{
				SetValue(IsRegulatorComboboxProperty, value);
			}
		}

		static ComboBoxWithDataSource()
		{
			// Points the control at its own theme style; the template it supplies must contain the
			// ComboBox that OnApplyTemplate looks for.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxWithDataSource), new FrameworkPropertyMetadata(typeof(ComboBoxWithDataSource)));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Every later read or write of the list and selection goes through this inner ComboBox
			// found in the template.
			_comboBox = this.FindChild<ComboBox>();
			_comboBox.SelectionChanged += OnComboBoxSelectionChanged;
			_comboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding() { Source = _productsFilter, Path = new PropertyPath("Items"), Mode = BindingMode.OneWay } );
			
			_productsFilter = new DataSourceFilter<Product>();
			// Kept off while the filter is configured; EnsureAutoLoadItems turns it on only once
			// both DataSource and Condition are set.
			_productsFilter.AutoLoadItems = false;
			_productsFilter.DataSource = DataSource.Instance;
			_productsFilter.Condition = Condition;
			_productsFilter.Comparer = ItemComparer;

			// The listener is registered before auto-loading is enabled, so the end of the first
			// load reaches ReceiveWeakEvent.
			System.ComponentModel.PropertyChangedEventManager.AddListener(_productsFilter, this, nameof(_productsFilter.IsLoadingItems));
			EnsureAutoLoadItems();
			EnsureIsEnabled();
		}

		/// <summary>
		/// Runs on each IsLoadingItems change; the first report that loading has ended fills the
		/// list, then the listener is removed until a new condition adds it again.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			EnsureIsEnabled();
			if (!_productsFilter.IsLoadingItems)
			{
				System.ComponentModel.PropertyChangedEventManager.RemoveListener(_productsFilter, this, nameof(_productsFilter.IsLoadingItems));
				var items = _productsFilter.Items;
				var indexOfSelectedItem = -1;

				// A new list is passed so CreateItemsSource can replace, add and sort entries
				// without touching the filter's Items; a null result becomes an empty list.
				IList<object> itemsSource = CreateItemsSource(items == null ? new List<Product>() : new List<Product>(items), out indexOfSelectedItem);
				// Without this flag, setting ItemsSource and SelectedIndex would run
				// OnComboBoxSelectionChanged, cloning the product or clearing SelectedProduct.
				_skipSelectedIndexChanged = true;
				ComboBox.ItemsSource = itemsSource;
				ComboBox.SelectedIndex = indexOfSelectedItem;
				_skipSelectedIndexChanged = false;

				// With no data source or condition the filter has no query left;
				// OnConditionChanged sets both again and re-adds the listener.
				_productsFilter.DataSource = null;
				_productsFilter.Condition = null;
			}
			return true;
		}


		protected ComboBox ComboBox => _comboBox;

		/// <summary>
		/// Returns the combo's entries and, through indexOfSelectedItem, the index to select, or
		/// -1. Example: UseNullItem true, items [A, B], SelectedProduct equal to B: B is found at
		/// 1, replaced by the SelectedProduct instance, and the result ["NullItem", A, B] comes
		/// with index 2.
		/// </summary>
		protected virtual IList<object> CreateItemsSource(List<Product> items, out int indexOfSelectedItem)
		{
			if (IsRegulatorCombobox)
			{
				// The regulator swap runs only when the current project view model is a
				// ProjectViewModel whose selected unit has both an HVAC unit and an air inlet
				// branch.
				if (AppInitialization<AlvoNorInitialization>.Instance.ProjectsViewModel.CurrentProjectViewModel is ProjectViewModel projectViewModel)
				{
					var unitDatum = projectViewModel.SelectedUnit;
					if (unitDatum != null)
					{
						var hvacUnit = unitDatum.HVACUnit;
						var airInletBranch = unitDatum.AirInletBranch;
						if (hvacUnit != null && airInletBranch != null)
						{
							// Power adds up the heater behind the unit and the first electric
							// heater in the unit's content, and voltage takes the larger rated
							// voltage; heaters of 3 and 6 give 9.
							double maxVoltage = 0d;
							double inputPower = 0;
							var heaterBehindUnit = airInletBranch.HeaterBehindUnit;
							if (heaterBehindUnit != null)
							{
								inputPower += heaterBehindUnit.InputPower();
								maxVoltage = heaterBehindUnit.RatedVoltage();
							}
							var hvacHeater = unitDatum.HVACUnit.Content.FirstOrDefault(i => i.Item.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification);
							if (hvacHeater != null)
							{
								inputPower += hvacHeater.Item.InputPower();
								maxVoltage = Math.Max(maxVoltage, hvacHeater.Item.RatedVoltage());
							}
							// With no electric heater the power stays 0 and the items are left as
							// loaded; only the Digireg replacement is given the voltage.
							if (inputPower > 0)
							{
								AlvoNor.Core.Helper.ReplaceDigireg(items, inputPower, maxVoltage, DataSource.Instance);
								AlvoNor.Core.Helper.ReplaceMigireg(items, inputPower, DataSource.Instance);
							}
						}
					}
				}
			}

			indexOfSelectedItem = -1;
			// Distinct keeps the first of any products ProductsComparer treats as equal.
			items = items.Distinct(AlvoNor.Products.Helper.ProductsComparer).ToList();

			var product = SelectedProduct;
			if (product != null)
			{
				// First looks for the same product by Equals, then falls back to ProductsComparer,
				// so an equivalent product from the database also counts as found.
				indexOfSelectedItem = IndexOfProduct(product, items);
				indexOfSelectedItem = indexOfSelectedItem == -1 ? IndexOfProduct(product, items, true) : indexOfSelectedItem;

				if (indexOfSelectedItem != -1)
				{
					// The found entry is overwritten with the SelectedProduct instance itself, so
					// the combo selects exactly the bound object; sorting afterwards moves it, so
					// its index is looked up again.
					ReplaceProductInItemsSource(indexOfSelectedItem, items, product);

					if (ItemComparer != null)
					{
						items.Sort(ItemComparer);

						indexOfSelectedItem = items.IndexOf(product);
					}
				}
				else
				{
					// A selection missing from the loaded items is still put into the list;
					// without a comparer its index is taken as the last position.
					items.AddNotContained(product);

					if (ItemComparer != null)
					{
						items.Sort(ItemComparer);

						indexOfSelectedItem = items.IndexOf(product);
					}
					else
					{
						indexOfSelectedItem = items.Count - 1;
					}
				}
			}
			var itemsSource = new List<object>();

			if (UseNullItem)
			{
				var nullItemName = this.NullItemName;
				// "NullItem" is the fallback text, and OnComboBoxSelectionChanged works out the
				// same text to select this entry.
				var newNullItemName = string.IsNullOrEmpty(nullItemName) ? "NullItem" : nullItemName;
				itemsSource.Add(newNullItemName);
				// With no selected product, the null item at index 0 is selected.
				if (indexOfSelectedItem < 0)
				{
					indexOfSelectedItem = 0;
				}
				else
				{
					// Empty item is the first item - it has to be indexed in this way.
					if (!items.IsNullOrEmpty())
					{
						// Example: a product at index 1 in items sits at 2 once the null item is
						// first.
						indexOfSelectedItem = indexOfSelectedItem + 1;
					}
				}
			}
			if (items == null)
			{
				return itemsSource;
			}
			foreach (var item in items)
			{
				itemsSource.Add(item);
			}
			return itemsSource;
		}

		private static void OnConditionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var test = d as ComboBoxWithDataSource;
			if (e.OldValue != null)
			{
				// The old list is cleared at once, so products matching the previous condition are
				// not shown while the new ones load.
				test.ComboBox.ItemsSource = null;
			}
			if (e.NewValue != null && test._productsFilter != null)
			{
				// Removing before adding keeps a single registration whether or not the previous
				// load already removed the listener.
				System.ComponentModel.PropertyChangedEventManager.RemoveListener(test._productsFilter, test, nameof(test._productsFilter.IsLoadingItems));
				System.ComponentModel.PropertyChangedEventManager.AddListener(test._productsFilter, test, nameof(test._productsFilter.IsLoadingItems));
				test._productsFilter.Condition = e.NewValue as ICondition<Product>;
				test._productsFilter.DataSource = DataSource.Instance;
			}
			// Recomputed so the filter only auto-loads when it has both a data source and a
			// condition.
			test.EnsureAutoLoadItems();
		}

		private static void OnItemComparerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var test = d as ComboBoxWithDataSource;
			if (test._productsFilter != null)
			{
				// Before the template is applied there is no filter; OnApplyTemplate then reads
				// ItemComparer directly.
				test._productsFilter.Comparer = e.NewValue as IComparer<Product>;
			}
		}

		private static void OnUseNullItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		private static void OnNullItemNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		private static void OnSelectedProductChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as ComboBoxWithDataSource).EnsureIsEnabled();
		}

		private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Skips selections the code makes itself and the cleared state after ItemsSource is
			// reset.
			if (_skipSelectedIndexChanged || ComboBox.SelectedItem == null)
			{
				return;
			}
			var addedItem = e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
			if (addedItem is Product newProduct)
			{
				// The Item selection might be chaged even the product selection was not changed - so exit the method to ensure the original product remains
				if (newProduct == SelectedProduct)
				{
					_skipSelectedIndexChanged = false;
					return;
				}
				// SelectedProduct receives a clone made with CloningContext(false), not the listed
				// instance.
				var clonedProduct = newProduct.CloneWithContext<Product>(new CloningContext(false));
				if (clonedProduct == null)
				{
					// A product that cannot be cloned stops the selection with an exception
					// instead of leaving SelectedProduct unchanged.
					throw new InvalidOperationException("Can't clone product from DB");
				}
				// The clone takes the list entry's place, and the selection is set to it again so
				// that the combo and SelectedProduct refer to the same object.
				if (ReplaceProductInItemsSource(ComboBox.SelectedIndex, ComboBox.ItemsSource as IList, clonedProduct))
				{
					// Selection needed to be updated because item was replaced with clone of inItemsSource
					_skipSelectedIndexChanged = true;
					ComboBox.SelectedItem = clonedProduct;
					_skipSelectedIndexChanged = false;

					SelectedProduct = clonedProduct;
				}
			}
			else
			{
				// Handling the situation when the original product is replaced by "empty/NULL" product
				if (SelectedProduct != null)
				{
					// Works out the null item text the same way CreateItemsSource does, so it
					// picks the same entry.
					var emptyItemName = string.IsNullOrEmpty(NullItemName) ? "NullItem" : NullItemName;
					if (ComboBox.SelectedItem != (object)emptyItemName)
					{
						ComboBox.SelectedItem = emptyItemName;
					}
					SelectedProduct = null;
				}
			}
		}


		/// <summary>
		/// Returns false for a negative index and writes nothing; callers only update the selection
		/// when it returns true.
		/// </summary>
		private bool ReplaceProductInItemsSource(int oldProductIndex, IList itemsSource, Product newProduct)
		{
			if (oldProductIndex < 0)
			{
				return false;
			}
			itemsSource[oldProductIndex] = newProduct;
			return true;
		}

		/// <summary>
		/// Returns -1 for a null product or an empty list. It matches by Equals through IndexOf by
		/// default, or with useProductsComparer by the first item ProductsComparer counts as equal.
		/// </summary>
		private int IndexOfProduct(Product product, IList<Product> itemsSource, bool useProductsComparer = false)
		{
			if (product == null || itemsSource.IsNullOrEmpty())
			{
				return -1;
			}
			if (useProductsComparer)
			{
				var index = 0;
				foreach (var item in itemsSource)
				{
					if (AlvoNor.Products.Helper.ProductsComparer.Equals(product, item))
					{
						return index;
					}
					index++;
				}
				return -1;
			}
			return itemsSource.IndexOf(product);
		}

		private void OnDataSourceChanged(DependencyPropertyChangedEventArgs e)
		{
		}

		private void EnsureIsEnabled()
		{
			if (_productsFilter != null && _comboBox != null)
			{
				// The combo cannot be used while the filter is loading and is enabled again once
				// loading ends.
				_comboBox.IsEnabled = !_productsFilter.IsLoadingItems;
			}
		}

		private void EnsureAutoLoadItems()
		{
			if (_productsFilter != null)
			{
				_productsFilter.AutoLoadItems = _productsFilter.DataSource != null && _productsFilter.Condition != null;
			}
		}


		private ComboBox _comboBox;
		/// <summary>
		/// True only while the code sets ItemsSource or the selection itself.
		/// </summary>
		private bool _skipSelectedIndexChanged;

		/// <summary>
		/// Null until OnApplyTemplate, so the handlers check it before use.
		/// </summary>
		private DataSourceFilter<Product> _productsFilter;
	}
}
