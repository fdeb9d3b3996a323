/*
 * Drives a dialog for choosing one product to add. A DataSourceFilter loads the products that
 * match a condition from a data source, and its property changes feed the Items list and the
 * automatic selection. The private constructor builds the filter, the displayed property columns
 * and the default sort order; the public one attaches the source and the condition and then turns
 * on auto-loading. The Add command is enabled only while a product is selected and closes the
 * dialog as successful. Result then wraps a clone of the selection, and Clear detaches the filter.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Data;
using LorsaRa.Products;

using AlvoNor.Products;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using CMVVM = LorsaRa.Common.MVVM;


namespace AlvoNor.Core.Project.Wizards
    {
    public class NewComponentViewModel : CMVVM.WindowViewModelBase<object>
        {
        private ObservableCollection<IProperty> _productProperties;
        private int _maxItemsCount;
        private int _initialSelectionIndex;
        private DataSourceFilter<Product> _dataSourceFilter;
        private Product _selectedProduct;
        private IEnumerable<Product> _items;
        /// <summary>
        /// This static cache is shared by all instances, filled on the first read of Groups and
        /// never refreshed.
        /// </summary>
        private static IList<Group> _groups;

        #region ConstructorHelpers

        private NewComponentViewModel(IComparer<Product> comparer)
            : base()
            {
            _dataSourceFilter = new DataSourceFilter<Product>(AppInitialization.Instance.BackgroundTaskScheduler, AppInitialization.Instance.MainThreadTaskScheduler);
            // The handler is subscribed before any data source is attached, so the Items and
            // IsLoadingItems changes from the first load reach it.
            _dataSourceFilter.PropertyChanged += OnDataSourceFilterPropertyChanged;

            _productProperties = new ObservableCollection<IProperty>();
            _productProperties.Add(Product.TypeProperty);
            _productProperties.Add(ItemWithNameDescription.NameProperty);

            // Any variant generation running on the global data source is cancelled when the
            // dialog is created.
            DataSource.Instance.CancelVariantGeneration();

            // The default order sorts by group name first. Within a group it uses the max-flow
            // comparer when a's specification is an HVAC unit, and the port-region comparer
            // otherwise.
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
            _dataSourceFilter.Comparer = comparer;

            this.WindowTitle = Properties.Resources.AddComponent;
            this.WindowIcon = "Add";
            }

        #endregion

        public NewComponentViewModel(string header, IConditionGroupWritable<Product> condition, IDataSource dataSource, IComparer<Product> comparer = null, int maxItemsCount = 0, int initialSelectionIndex = 0)
            : this(comparer)
            {
            ValidationHelper.ValidateNonNullArgument(dataSource, "dataSource");
            ValidationHelper.ValidateNonNullArgument(condition, "condition");

            this.Header = header;

            // parametry product source
            this.DataSourceFilter.DataSource = dataSource;
            this.DataSourceFilter.Condition = condition;
            // Condition property changes whose names end in "Group" are given to the filter as
            // ones to skip.
            this.DataSourceFilter.SkipConditionChangePredicate = (propertyName) => propertyName.EndsWith("Group");
            // Auto-loading is switched on last, after the source and the condition are attached.
            this.DataSourceFilter.AutoLoadItems = true;

            // A maxItemsCount of 0 or less means no limit. initialSelectionIndex picks the item
            // selected automatically after loading.
            _maxItemsCount = maxItemsCount;
            _initialSelectionIndex = initialSelectionIndex;
            }

        #region Bindings

        public Product SelectedProduct
            {
            get { return _selectedProduct; }
            set { this.SetValue("SelectedProduct", _selectedProduct != value, value, ref _selectedProduct, true); }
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

        public IEnumerable<IProperty> ProductProperties
            {
            get { return _productProperties; }
            }

        public int MaxItemsCount
            {
            get { return _maxItemsCount; }
            }

        public DataSourceFilter<Product> DataSourceFilter
            {
            get { return _dataSourceFilter; }
            }

        public static IEnumerable<Group> Groups
            {
            get
                {
                if (_groups == null)
                    {
                    // Excludes the components group and any group whose current name contains
                    // "9."; unnamed groups stay in. The groups come from DataSource.Instance, not
                    // from the data source passed to the constructor.
                    _groups = DataSource.Instance.Query<Group>().Where(g => g.Id != Products.Helper.ComponentGroupGuId && (g.Name == null || !g.Name.Current.Contains("9."))).ToList();
                    }
                return _groups;
                }
            }

        public ResultData Result
            {
            // Wraps SelectedProduct.Clone() with null ports; the Add command is enabled only while
            // a product is selected.
            get { return new ResultData(this.SelectedProduct.Clone(), null); }
            }
        #endregion

        public override void Clear()
            {
            // Loading is cancelled and auto-load switched off before the condition and the data
            // source are set to null.
            _dataSourceFilter.Cancel();

            _dataSourceFilter.AutoLoadItems = false;
            _dataSourceFilter.Condition = null;
            _dataSourceFilter.DataSource = null;
            }

        protected override void InitCommands()
            {
            // hlavni prikazy
            CMVVM.Helper.AddAddCommand(this.Commands, this.OnAdd, this.OnCanAdd);
            CMVVM.Helper.AddCancelCommand(this.Commands, this.OnCancel, null);
            }

        private bool OnCanAdd()
            {
            return this.SelectedProduct != null;
            }

        private void OnAdd()
            {
            this.NavigateBack(isSuccessful: true);
            }

        private void OnCancel()
            {
            NavigateBack(isSuccessful: false);
            }

        /// <summary>
        /// Items arrive from the filter under "Items", and the end of loading then triggers
        /// selection from the already updated local list.
        /// </summary>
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
                            // With initialSelectionIndex 3 and only two items, ElementAtOrDefault
                            // gives null, so the first item is selected instead.
                            this.SelectedProduct = this.Items.ElementAtOrDefault(_initialSelectionIndex) ?? this.Items.First();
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
                            // With maxItemsCount 5 and 12 filtered items, the list becomes a
                            // read-only array of the first 5 in the comparer's order.
                            this.Items = new ReadOnlyCollection<LorsaRa.Products.Product>(_dataSourceFilter.Items.Take(_maxItemsCount).ToArray());
                            }
                        else
                            {
                            this.Items = _dataSourceFilter.Items;
                            }
                        }
                    else
                        {
                        // A null filter list clears Items, so the next end of loading sets the
                        // selection to null.
                        this.Items = null;
                        }
                    break;
                }
            }

        #region Class ResultData

        /// <summary>
        /// Returned by Result: the product must not be null, while ports may be null.
        /// </summary>
        public class ResultData
            {
            private Product _product;
            private LorsaRa.Common.Connections.IConnectionPort[] _ports;

            public ResultData(Product product, LorsaRa.Common.Connections.IConnectionPort[] ports)
                {
                ValidationHelper.ValidateNonNullArgument(product, "product");

                _product = product;
                _ports = ports;
                }

            public Product Product
                {
                get { return _product; }
                }

            public LorsaRa.Common.Connections.IConnectionPort[] Ports
                {
                get { return _ports; }
                }
            }

        #endregion
        }
    }
