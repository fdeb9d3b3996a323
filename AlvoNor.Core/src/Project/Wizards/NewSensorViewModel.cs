/*
 * Drives a dialog for choosing a sensor product. A DataSourceFilter loads the products that match
 * a condition from a data source, and its property changes keep the Items list and the selected
 * product current. The private constructor builds the filter, the property columns and the sort
 * order; the public one attaches the source and the condition and then turns on auto-loading. The
 * condition is not checked for null, the first loaded item is selected automatically, and Clear
 * detaches the filter and resets the displayed condition.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Data;

using LorsaRa.Products;
using AlvoNor.Products;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using CTypeHvac = LorsaRa.Products.HVAC;

namespace AlvoNor.Core.Project.Wizards
    {
    public class NewSensorViewModel : LorsaRa.Common.MVVM.WindowViewModelBase<object>
        {
        #region Fields

        /// <summary>
        /// Only checked by HasDisplayedCondition and reset to null in Clear.
        /// </summary>
        private ICondition<Product> _displayedCondition;
        private ObservableCollection<LorsaRa.Common.PropertyDefinitions.IProperty> _productProperties;
        private int _maxItemsCount;
        private DataSourceFilter<Product> _dataSourceFilter;
        private IEnumerable<Product> _items;
        private Product _product;
        /// <summary>
        /// This static cache is shared by all instances and filled once, on the first read of
        /// Groups.
        /// </summary>
        private static IList<Group> _groups;

        #endregion

        #region ConstructorHelper

        private NewSensorViewModel(IComparer<Product> comparer)
            : base()
            {
            this.WindowTitle = Properties.Resources.AddSensor;
            this.WindowIcon = "Add";

            _dataSourceFilter = new DataSourceFilter<Product>(AppInitialization.Instance.BackgroundTaskScheduler, AppInitialization.Instance.MainThreadTaskScheduler);
            // The handler is subscribed before the data source and condition are attached, so no
            // change from the first load is missed.
            _dataSourceFilter.PropertyChanged += OnDataSourceFilterPropertyChanged;

            _productProperties = new ObservableCollection<LorsaRa.Common.PropertyDefinitions.IProperty>();
            _productProperties.Add(Product.TypeProperty);
            _productProperties.Add(ItemWithNameDescription.NameProperty);

            // Any variant generation running on the global data source is cancelled when the
            // dialog is created.
            DataSource.Instance.CancelVariantGeneration();

            // When no comparer is given, items sort by group name. Ties are broken by max flow if
            // a is an HVAC unit, and by port region otherwise.
            if (comparer == null)
                {
                var comparerFlow = new ProductMaxFlowComparer();
                comparer = ComparisonHelper.ToComparer<Product>((a, b) =>
                {
                    var nameA = Helper.GroupNameFromItem(a);
                    var nameB = Helper.GroupNameFromItem(b);
                    var result = String.Compare(nameA, nameB);
                    if (result != 0)
                    {
                        return result;
                    }

                    var specA = a.Specification;
                    if (specA is LorsaRa.Products.HVAC.Units.Specification)
                    {
                        return comparerFlow.Compare(a, b);
                    }
                    return ProductPortRegionComparer.Instance.Compare(a, b);
                });
                }
                // The filter always receives a comparer, either the caller's or the default built
                // above.
                _dataSourceFilter.Comparer = comparer;
            }

        #endregion

        #region Constructors

        public NewSensorViewModel(string header, ICondition<Product> condition, IDataSource dataSource, IComparer<Product> comparer = null, int maxItemsCount = 0)
            : this(comparer)
            {
            ValidationHelper.ValidateNonNullArgument(dataSource, "dataSource");

            this.Header = header;

            // parametry product source
            this.DataSourceFilter.DataSource = dataSource;
            // Unlike the data source, the condition may be null here.
            this.DataSourceFilter.Condition = condition;
            // Condition property changes whose names end in "Group" are given to the filter as
            // ones to skip.
            this.DataSourceFilter.SkipConditionChangePredicate = (propertyName) => propertyName.EndsWith("Group");
            // Auto-loading is switched on only after the source and the condition are in place.
            this.DataSourceFilter.AutoLoadItems = true;

            // A maxItemsCount of 0 or less leaves the list uncapped.
            _maxItemsCount = maxItemsCount;
            }

        #endregion

        #region Bindings

        public Product SelectedProduct
            {
            get { return _product; }
            set { this.SetValue("SelectedProduct", _product != value, value, ref _product, true); }
            }

        public IEnumerable<Product> Items
            {
            get { return _items; }
            set { this.SetValue("Items", _items != value, value, ref _items, true); }
            }

        public string Header
            {
            get;
            }

        public IEnumerable<LorsaRa.Common.PropertyDefinitions.IProperty> ProductProperties
            {
            get { return _productProperties; }
            }

        public bool HasDisplayedCondition
            {
            get
                {
                return (_displayedCondition != null);
                }
            }

        public int MaxItemsCount
            {
            get { return _maxItemsCount; }
            }

        public DataSourceFilter<Product> DataSourceFilter
            {
            get { return _dataSourceFilter; }
            }
        #endregion

        public override void Clear()
            {
            _dataSourceFilter.Cancel();

            // Auto-load is switched off before the condition and the data source are set to null.
            _dataSourceFilter.AutoLoadItems = false;
            _dataSourceFilter.Condition = null;
            _displayedCondition = null;
            _dataSourceFilter.DataSource = null;
            }

        public static IEnumerable<Group> Groups
            {
            get
                {
                if (_groups == null)
                    {
                    // Skips the components group and groups whose current name contains "9.";
                    // groups without a name are kept. The groups are read from
                    // DataSource.Instance, not from the data source passed in.
                    _groups = DataSource.Instance.Query<Group>().Where(g => g.Id != Products.Helper.ComponentGroupGuId && (g.Name == null || !g.Name.Current.Contains("9."))).ToList();
                    }
                return _groups;
                }
            }

        #region Method Helpers

        protected override void InitCommands()
            {
            LorsaRa.Common.MVVM.Helper.AddAddCommand(this.Commands, this.OnAdd, this.OnCanAdd);
            LorsaRa.Common.MVVM.Helper.AddCancelCommand(this.Commands, this.OnCancel, null);
            }

        private void OnCancel()
            {
            NavigateBack(isSuccessful: false);
            }

        /// <summary>
        /// The Add command stays disabled until a product is selected.
        /// </summary>
        private bool OnCanAdd()
            {
            return this.SelectedProduct != null;
            }

        private void OnAdd()
            {
            NavigateBack(isSuccessful: true);
            }

        private void OnDataSourceFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
            switch (e.PropertyName)
                {
                case "IsLoadingItems":
                    if (!_dataSourceFilter.IsLoadingItems)
                        {
                        // automaticky vyber prvniho produktu
                        if (!this.Items.IsNullOrEmpty())
                            {
                            // After each load the first item is selected, so a reload replaces any
                            // earlier choice.
                            this.SelectedProduct = this.Items.First();
                            }
                        else
                            {
                            this.SelectedProduct = null;
                            }
                        }
                    break;

                case "Items":
                    if (_dataSourceFilter.Items != null)
                        {
                        if (_maxItemsCount > 0)
                            {
                            // With maxItemsCount 3 and 10 filtered items, only the first 3 are
                            // shown, as a read-only array.
                            this.Items = new ReadOnlyCollection<LorsaRa.Products.Product>(_dataSourceFilter.Items.Take(_maxItemsCount).ToArray());
                            }
                        else
                            {
                            this.Items = _dataSourceFilter.Items;
                            }
                        }
                    else
                        {
                        // A null filter list empties Items, so the next end of loading selects
                        // nothing.
                        this.Items = null;
                        }
                    break;
                }
            }

        #endregion
        }
    }
