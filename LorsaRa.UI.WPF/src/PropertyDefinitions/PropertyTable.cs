/*
 * Shows items in a WPF DataGrid whose columns come from property descriptions, and keeps three
 * things in step with its dependency properties: column visibility, column order and item
 * filtering. A PropertyProvider produces the properties for the current ItemsSource. Changes
 * arrive through dependency-property callbacks and weak events handled in ReceiveWeakEvent, which
 * pass them on to SetFilter, GenerateProperties and the column-order routines. Visibility follows
 * InvisiblePropertyNames and column order follows PropertiesNamesOrder; skip flags stop each
 * two-way sync from triggering itself again. User settings are captured on unload and applied once
 * on load, keyed by the control's absolute path.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Events;
using LorsaRa.Common.MVVM;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.UserSettings;
using LorsaRa.Common.WPF;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using LorsaRa.UI.WPF.UserSettings;

namespace LorsaRa.UI.WPF.PropertyDefinitions
{
    public partial class PropertyTable : DataGrid, IWeakEventListener, IHaveUserSettings
    {
        /// <summary>
        /// Bound in the constructor to OnHideColumns and OnCanHideColumns, and placed first in the
        /// default context menu.
        /// </summary>
        public static readonly RoutedUICommandEx HideColumnsCommand = new RoutedUICommandEx(ResourceValue<string>.GetValue("HideColumns"), null, "HideColumns", typeof(PropertyTable));
        public static readonly RoutedUICommandEx ClearFiltersCommand = new RoutedUICommandEx(ResourceValue<string>.GetValue("ClearFilters"), null, "ClearFilters", typeof(PropertyTable));
        /// <summary>
        /// The coerce callback replaces any value that is not a ConvertPropertiesToColumnsMethod,
        /// null included, with Helper.ToDataGridColumns, so reading the property never gives null.
        /// </summary>
        public static readonly DependencyProperty ConvertPropertiesToColumnsFuncProperty = DependencyProperty.Register("ConvertPropertiesToColumnsFunc", typeof(ConvertPropertiesToColumnsMethod), typeof(PropertyTable), new PropertyMetadata(new ConvertPropertiesToColumnsMethod(Helper.ToDataGridColumns), null, (d, baseValue) => baseValue is ConvertPropertiesToColumnsMethod ? baseValue as ConvertPropertiesToColumnsMethod : new ConvertPropertiesToColumnsMethod(Helper.ToDataGridColumns)));
        public static readonly DependencyProperty CustomComparerProperty = DependencyProperty.Register("CustomComparer", typeof(IComparer), typeof(PropertyTable), new PropertyMetadata(OnCustomComparerChanged));
        /// <summary>
        /// The change callback copies the new value into _ignoresReturnCache, so OnKeyDown tests a
        /// plain field instead of calling GetValue on every key press.
        /// </summary>
        public static readonly DependencyProperty IgnoresReturnProperty = DependencyProperty.Register("IgnoresReturn", typeof(bool), typeof(PropertyTable), new PropertyMetadata(false, (s, e) => (s as PropertyTable)._ignoresReturnCache = (bool)e.NewValue));
        /// <summary>
        /// Binds two-way by default, so names hidden through the HideColumns dialog or
        /// UpdateVisibleColumns flow back to a bound source.
        /// </summary>
        public static readonly DependencyProperty InvisiblePropertyNamesProperty = DependencyProperty.Register("InvisiblePropertyNames", typeof(IEnumerable<string>), typeof(PropertyTable), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnInvisiblePropertyNamesChanged));
        /// <summary>
        /// Read-only key; only the private ItemsFilters setter uses it, and only the constructor
        /// calls that setter, so the filter object stays the same for the table's lifetime.
        /// </summary>
        private static readonly DependencyPropertyKey ItemsFiltersPropertyKey = DependencyProperty.RegisterReadOnly("ItemsFilters", typeof(ItemsFilterCondition), typeof(PropertyTable), new PropertyMetadata());
        public static readonly DependencyProperty PropertyProviderProperty = DependencyProperty.Register("PropertyProvider", typeof(IPropertyProvider), typeof(PropertyTable), new PropertyMetadata(OnPropertyProviderChanged));
        /// <summary>
        /// The change handler moves the weak collection-changed listener from the old collection to
        /// the new one, so edits to the list also reach ReceiveWeakEvent.
        /// </summary>
        public static readonly DependencyProperty PropertiesProperty = DependencyProperty.Register("Properties", typeof(ObservableCollection<IProperty>), typeof(PropertyTable), new UIPropertyMetadata(OnPropertiesChanged));
        public static readonly DependencyProperty UseItemsFilteringProperty = DependencyProperty.Register("UseItemsFiltering", typeof(bool), typeof(PropertyTable), new PropertyMetadata(false, OnUseItemsFilteringChanged));
        public static readonly DependencyProperty PropertyDescriptionsComparerProperty = DependencyProperty.Register("PropertyDescriptionsComparer", typeof(IComparer<IProperty>), typeof(PropertyTable), new PropertyMetadata(OnColumnComparisonChanged));
        /// <summary>
        /// Changes go to UpdateColumnsOrderFromPropertiesNamesOrder unless
        /// _skipUpdateColumnsOrderFromPropertiesNamesOrder is set at that moment.
        /// </summary>
        public static readonly DependencyProperty PropertiesNamesOrderProperty = DependencyProperty.Register("PropertiesNamesOrder", typeof(string[]), typeof(PropertyTable), new PropertyMetadata((d, e) => (d as PropertyTable).OnPropertiesNamesOrderChanged(e)));
        public static readonly DependencyProperty SuppressUserSettingsProperty = DependencyProperty.Register("SuppressUserSettings", typeof(bool), typeof(PropertyTable), new PropertyMetadata(false));
        public static readonly DependencyProperty SetConditionFilterToViewProperty = DependencyProperty.Register("SetConditionFilterToView", typeof(bool), typeof(PropertyTable), new PropertyMetadata(true));
        public static readonly DependencyProperty AutoLoadAndStoreUserSettingsProperty = DependencyProperty.Register("AutoLoadAndStoreUserSettings", typeof(bool), typeof(PropertyTable), new PropertyMetadata(true));
        /// <summary>
        /// Used as the timer interval in milliseconds when filter changes are debounced; 0 applies
        /// each change at once.
        /// </summary>
        public static readonly DependencyProperty ConditionFilterDelayProperty = DependencyProperty.Register("ConditionFilterDelay", typeof(int), typeof(PropertyTable), new PropertyMetadata(0));
        public static readonly DependencyProperty ForceShowEditorDirectlyProperty = DependencyProperty.Register("ForceShowEditorDirectly", typeof(bool), typeof(PropertyTable), new PropertyMetadata(false));
        /// <summary>
        /// Any change reruns the order sync; when the new value is true the sync returns at once.
        /// </summary>
        public static readonly DependencyProperty SuppressSetColumnsOrderFromPropertiesNameProperty = DependencyProperty.Register("SuppressSetColumnsOrderFromPropertiesName", typeof(bool), typeof(PropertyTable), new PropertyMetadata(false, (d, e) => (d as PropertyTable).UpdateColumnsOrderFromPropertiesNamesOrder()));
        public static readonly DependencyProperty ItemsTypeProperty = DependencyProperty.Register("ItemsType", typeof(Type), typeof(PropertyTable), new PropertyMetadata(null));
        public static readonly DependencyProperty InitializeContextMenuProperty = DependencyProperty.Register("InitializeContextMenu", typeof(bool), typeof(PropertyTable), new PropertyMetadata(true));
        /// <summary>
        /// Bubbling event raised on the mouse-up that follows a double-click over a row.
        /// </summary>
        public static readonly RoutedEvent RowDoubleClickedEvent = EventManager.RegisterRoutedEvent("RowDoubleClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertyTable));

        /// <summary>
        /// Copies any IEnumerable&lt;IProperty&gt; into a new ObservableCollection, which is the
        /// type Properties requires; every other input, null included, converts to null.
        /// </summary>
        public static IValueConverter PropertiesToObservableCollectionConverter = new Common.WPF.Converters.DelegateConverter(p =>
                                                                                     {
                                                                                         return p is IEnumerable<IProperty> ? new ObservableCollection<IProperty>(p as IEnumerable<IProperty>) : null;
                                                                                     });

        /// <summary>
        /// Guards _conditionFilterTimer, which the UI thread touches in ReceiveWeakEvent and the
        /// timer's thread-pool thread touches in OnConditionFilterTimerElapsed.
        /// </summary>
        object _syncRoot = new object();

        public event NotifyCollectionChangedEventHandler ItemsCollectionChanged;
        /// <summary>
        /// True while UpdatePropertiesNamesOrderFromColumns writes PropertiesNamesOrder. Its change
        /// callback then leaves the columns the user has just reordered alone.
        /// </summary>
        private bool _skipUpdateColumnsOrderFromPropertiesNamesOrder = false;
        /// <summary>
        /// True while UpdateVisibleColumns writes InvisiblePropertyNames. Visibility is already set
        /// by then, so the callback skips ApplyInvisiblePropertyNamesToColumns but still refilters.
        /// </summary>
        private bool _skipInvisiblePropertyNamesChanged = false;
        /// <summary>
        /// Re-entrancy guard for UpdateVisibleColumns.
        /// </summary>
        private bool _skipUpdateVisibleColumns = false;
        /// <summary>
        /// Makes ProcessUserSettings apply settings only once; GetUserSettings resets it, so the
        /// next load applies them again.
        /// </summary>
        private bool _userSettingsLoaded = false;
        /// <summary>
        /// Item1 is the control path at capture time. It is compared with Id before stored sizes or
        /// conditions are reused, so settings from another location are not applied.
        /// </summary>
        private Tuple<string, PropertyTableSettings> _propertyTableSettings;
        /// <summary>
        /// Row found under the mouse on double-click; the next left-button-up consumes it.
        /// </summary>
        private DataGridRow _doubleClickedRow;
        private bool _ignoresReturnCache = false;

        /// <summary>
        /// One-shot debounce timer; null whenever no delayed filter application is pending.
        /// </summary>
        private Timer _conditionFilterTimer;

        static PropertyTable()
        {
            // Makes theme lookup use the PropertyTable style rather than the DataGrid style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyTable), new FrameworkPropertyMetadata(typeof(PropertyTable)));
        }

        public PropertyTable()
        {
            var itemsFilters = new ItemsFilterCondition();
            // An empty property name subscribes to every property change of the condition, so any
            // filter edit reaches ReceiveWeakEvent.
            PropertyChangedEventManager.AddListener(itemsFilters, this, string.Empty);
            ItemsFilters = itemsFilters;
            CommandBindings.Add(new CommandBinding(HideColumnsCommand, OnHideColumns, OnCanHideColumns));
            // Column changes arrive in ReceiveWeakEvent and fall through to its last branch,
            // OnColumnsChanged.
            CollectionChangedEventManager.AddListener(Columns, this);
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            // The double-click only records the row; RowDoubleClicked is raised later, in
            // OnMouseLeftButtonUp.
            MouseDoubleClick += OnMouseDoubleClick;
            MouseLeftButtonUp += OnMouseLeftButtonUp;
            ////Symbols bekommen automatisch OnsShowQuality als false
            SetValue(QualifiedValueEditor.ShowQualityProperty, false);
            PropertyControl.SetSetupAfterItemChange(this, false);
            // Standard mode throws row containers away instead of recycling them.
            VirtualizingPanel.SetVirtualizationMode(this, VirtualizationMode.Standard);
        }

        public event RoutedEventHandler RowDoubleClicked
        {
            add { AddHandler(RowDoubleClickedEvent, value); }
            remove { RemoveHandler(RowDoubleClickedEvent, value); }
        }

        /// <summary>
        /// Handles weak events from three managers. Collection-changed senders are told apart in
        /// order: first the current Properties collection by reference, then any other
        /// IEnumerable&lt;IProperty&gt; (a selected-properties list), then anything else, which is
        /// taken to be Columns. The Properties test must come first because Properties is itself an
        /// IEnumerable&lt;IProperty&gt;. The method returns true for every event.
        /// </summary>
        public virtual bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                if (sender == Properties)
                {
                    SetFilter();
                    UpdateColumnsOrderFromPropertiesNamesOrder();
                }
                else if (sender is IEnumerable<IProperty>)
                {
                    OnSelectedPropertiesChanged(sender, e as NotifyCollectionChangedEventArgs);
                }
                else
                {
                    OnColumnsChanged(sender, e as NotifyCollectionChangedEventArgs);
                }
            }

            // A change to the filter condition is pushed to the view only when
            // SetConditionFilterToView is true.
            if (managerType == typeof(PropertyChangedEventManager) && sender is ItemsFilterCondition && SetConditionFilterToView)
            {
                if (ConditionFilterDelay == 0)
                {
                    DoSetFilterToItems();
                }
                else
                {
                    // Debounce: each change restarts the countdown. With a delay of 300 three
                    // changes 100 ms apart apply the filter once, 300 ms after the last change.
                    // The interval is read only when the timer is created.
                    lock (_syncRoot)
                    {
                        if (_conditionFilterTimer == null)
                        {
                            _conditionFilterTimer = new Timer();
                            // AutoReset false makes the timer fire once; the handler then disposes
                            // it.
                            _conditionFilterTimer.AutoReset = false;
                            _conditionFilterTimer.Interval = ConditionFilterDelay;
                            _conditionFilterTimer.Elapsed += OnConditionFilterTimerElapsed;
                            _conditionFilterTimer.Start();
                        }
                        else
                        {
                            // Stop followed by Start restarts the full interval.
                            _conditionFilterTimer.Stop();
                            _conditionFilterTimer.Start();
                        }
                    }
                }
            }

            // The provider signals that its properties must be produced again for the current
            // items.
            if (managerType == typeof(WeakEvent.PropertyProviderNeedDoPropertiesOfWeakEventManager))
            {
                GenerateProperties();
            }

            return true;
        }

        /// <summary>
        /// Same value as Path. It keys the stored settings and is compared with
        /// _propertyTableSettings.Item1.
        /// </summary>
        public string Id
        {
            get { return LorsaRa.UI.WPF.UserSettings.Helper.GetAbsoluteControlPath(this); }
        }

        /// <summary>
        /// Yields the settings last captured or applied, or nothing before that.
        /// </summary>
        public virtual IEnumerable<IUserSettings> UserSettings
        {
            get
            {
                if (!_propertyTableSettings.IsNull())
                {
                    yield return _propertyTableSettings.Item2;
                }
            }
        }

        /// <summary>
        /// Applies the single PropertyTableSettings in the sequence at most once per load;
        /// SingleOrDefault throws when more than one is present.
        /// </summary>
        public virtual void ProcessUserSettings(IEnumerable<IUserSettings> userSettings)
        {
            if (_userSettingsLoaded || SuppressUserSettings)
            {
                return;
            }

            var settings = userSettings.OfType<PropertyTableSettings>().SingleOrDefault();

            if (!settings.IsNull())
            {
                settings.SetupPropertyTable(this);
                // The filter is rebuilt after the settings have been applied to the table.
                SetFilter();

                // Remembers the settings together with the current Id, so columns added later and
                // later Properties changes can reuse them.
                _propertyTableSettings = new Tuple<string, PropertyTableSettings>(Id, settings);
            }

            // Set even when no settings were found, so repeated calls do not search again.
            _userSettingsLoaded = true;
        }

        /// <summary>
        /// Takes a fresh snapshot of the table's state for storage. It does nothing when settings
        /// are suppressed or the control path is empty.
        /// </summary>
        public void GetUserSettings(List<IUserSettings> userSettings)
        {
            if (SuppressUserSettings)
            {
                return;
            }

            var path = Id;

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            _propertyTableSettings = new Tuple<string, PropertyTableSettings>(path, PropertyTableSettings.Create(this, path));
            userSettings.Add(_propertyTableSettings.Item2);
            // Allows ProcessUserSettings to apply settings again on the next load, for example
            // after unload and reload.
            _userSettingsLoaded = false;
        }

        /// <summary>
        /// Eigenschaften, die in der Tabelle angezeigt werden.
        /// </summary>
        public ObservableCollection<IProperty> Properties
        {
            get { return (ObservableCollection<IProperty>)GetValue(PropertiesProperty); }
            set { SetValue(PropertiesProperty, value); }
        }

        /// <summary>
        /// Wenn dieser Wert auf true gesetzt ist, wird für einzeiligen Value-Editoren ein Editor angezeigt, ohne dass der Anwender in die zu editierende Zelle klicken musss. 
        /// </summary>
        public bool ForceShowEditorDirectly
        {
            get { return (bool)GetValue(ForceShowEditorDirectlyProperty); }
            set { SetValue(ForceShowEditorDirectlyProperty, value); }
        }

        /// <summary>
        /// Gibt an, ob die Return-Taste behandelt wird.
        /// </summary>
        public bool IgnoresReturn
        {
            get { return (bool)GetValue(IgnoresReturnProperty); }
            set { SetValue(IgnoresReturnProperty, value); }
        }

        /// <summary>
        /// Properties, die nicht angezeigt werden.
        /// </summary>
        public IEnumerable<string> InvisiblePropertyNames
        {
            get { return (IEnumerable<string>)GetValue(InvisiblePropertyNamesProperty); }
            set { SetValue(InvisiblePropertyNamesProperty, value); }
        }

        /// <summary>
        /// Bedingung für Objekte, die angezeigt werden. Objekte, für die die Bedingung true
        /// ergibt, werden angezeigt, ansonsten nicht.
        /// </summary>
        public ItemsFilterCondition ItemsFilters
        {
            get { return (ItemsFilterCondition)GetValue(ItemsFiltersPropertyKey.DependencyProperty); }
            private set { SetValue(ItemsFiltersPropertyKey, value); }
        }

        public bool UseItemsFiltering
        {
            get { return (bool)GetValue(UseItemsFilteringProperty); }
            set { SetValue(UseItemsFilteringProperty, value); }
        }

        /// <summary>
        /// Vergleichsmethode zum Sortieren der angezeigten Properties.
        /// </summary>
        public IComparer<IProperty> PropertyDescriptionsComparer
        {
            get { return (IComparer<IProperty>)GetValue(PropertyDescriptionsComparerProperty); }
            set { SetValue(PropertyDescriptionsComparerProperty, value); }
        }

        /// <summary>
        /// Vergleichsmethode zur Sortierung der angezeigen Items.
        /// </summary>
        public IComparer CustomComparer
        {
            get { return (IComparer)GetValue(CustomComparerProperty); }
            set { SetValue(CustomComparerProperty, value); }
        }

        /// <summary>
        /// Stellt die angezeigten Properties zur Verfügung.
        /// </summary>
        public IPropertyProvider PropertyProvider
        {
            get { return (IPropertyProvider)GetValue(PropertyProviderProperty); }
            set { SetValue(PropertyProviderProperty, value); }
        }

        /// <summary>
        /// Speichert die Reihenfolge der Properties.
        /// </summary>
        public string[] PropertiesNamesOrder
        {
            get { return (string[])GetValue(PropertiesNamesOrderProperty); }
            set { SetValue(PropertiesNamesOrderProperty, value); }
        }

        /// <summary>
        /// Gibt an, ob die Reihenfolge aus PropertiesNamesOrder verwendet werden soll
        /// </summary>
        public bool SuppressSetColumnsOrderFromPropertiesName
        {
            get { return (bool)GetValue(SuppressSetColumnsOrderFromPropertiesNameProperty); }
            set { SetValue(SuppressSetColumnsOrderFromPropertiesNameProperty, value); }
        }

        public bool SuppressUserSettings
        {
            get { return (bool)GetValue(SuppressUserSettingsProperty); }
            set { SetValue(SuppressUserSettingsProperty, value); }
        }

        public ConvertPropertiesToColumnsMethod ConvertPropertiesToColumnsFunc
        {
            get { return (ConvertPropertiesToColumnsMethod)GetValue(ConvertPropertiesToColumnsFuncProperty); }
            set { SetValue(ConvertPropertiesToColumnsFuncProperty, value); }
        }

        public ObservableCollection<GroupDescription> GroupDescriptions
        {
            get
            {
                return Items.GroupDescriptions;
            }
        }

        public SortDescriptionCollection SortDescriptions
        {
            get
            {
                return Items.SortDescriptions;
            }
        }

        /// <summary>
        /// When no names are hidden, returns Properties itself, which may be null. Otherwise the
        /// result is a lazy filter by name: with properties A, B, C and invisible names ["B"] the
        /// result is A and C.
        /// </summary>
        public IEnumerable<IProperty> VisibleProperties
        {
            get
            {
                var invisiblePropertiesNames = InvisiblePropertyNames;

                if (invisiblePropertiesNames.IsNullOrEmpty())
                {
                    return Properties;
                }
                else
                {
                    return Properties?.Where(c => !invisiblePropertiesNames.Contains(c.Name));
                }
            }
        }

        /// <summary>
        /// Set difference of Properties minus VisibleProperties, with duplicates removed.
        /// </summary>
        public IEnumerable<IProperty> InvisibleProperties
        {
            get
            {
                return Properties.Except(VisibleProperties);
            }
        }

        public string Path
        {
            get { return LorsaRa.UI.WPF.UserSettings.Helper.GetAbsoluteControlPath(this); }
        }

        public bool SetConditionFilterToView
        {
            get { return (bool)GetValue(SetConditionFilterToViewProperty); }
            set { SetValue(SetConditionFilterToViewProperty, value); }
        }

        public bool AutoLoadAndStoreUserSettings
        {
            get { return (bool)GetValue(AutoLoadAndStoreUserSettingsProperty); }
            set { SetValue(AutoLoadAndStoreUserSettingsProperty, value); }
        }

        public int ConditionFilterDelay
        {
            get { return (int)GetValue(ConditionFilterDelayProperty); }
            set { SetValue(ConditionFilterDelayProperty, value); }
        }

        public Type ItemsType
        {
            get { return (Type)GetValue(ItemsTypeProperty); }
            set { SetValue(ItemsTypeProperty, value); }
        }

        public bool InitializeContextMenu
        {
            get { return (bool)GetValue(InitializeContextMenuProperty); }
            set { SetValue(InitializeContextMenuProperty, value); }
        }

        /// <summary>
        /// Signature for turning properties into columns; the default implementation is
        /// Helper.ToDataGridColumns.
        /// </summary>
        public delegate IList<DataGridColumn> ConvertPropertiesToColumnsMethod(IEnumerable<IProperty> properties, bool isReadOnly, bool showConditionEditor, string context, Type itemsType, bool showEditorDirectly);

        /// <summary>
        /// Returns without doing anything when no filter object exists. Both lists are emptied
        /// inside the SuppressChangeNotifications scope.
        /// </summary>
        public void ClearItemFilters()
        {
            var filter = ItemsFilters;

            if (filter.IsNull())
            {
                return;
            }

            using (filter.SuppressChangeNotifications())
            {
                filter.Clear();
            }
        }

        /// <summary>
        /// Builds the default menu only when no ContextMenu is set and InitializeContextMenu is
        /// true, so a menu assigned from outside is kept.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if ((ContextMenu == null) && InitializeContextMenu)
            {
                InitContextMenu();
            }
        }

        /// <summary>
        /// Looks up a condition for each visible property from its metadata, using ItemsType and
        /// the control path. NonNull drops properties without a condition. When VisibleProperties
        /// is null, nothing is added.
        /// </summary>
        protected void FillItemsConditionFromProperties(IList<ICondition<object>> conditions)
        {
            var visibleProperties = VisibleProperties;

            if (!visibleProperties.IsNull())
            {
                var context = LorsaRa.UI.WPF.UserSettings.Helper.GetAbsoluteControlPath(this);

                conditions.Add(visibleProperties.Select(p => Metadata<object>.Condition.GetValueForType(p.Metadata, ItemsType, context)).NonNull());
            }
        }

        protected void InitContextMenu()
        {
            var menu = RoutedUICommandEx.CreateMenu<ContextMenu>();
            SetupContextMenu(menu);
            ContextMenu = menu;
        }

        /// <summary>
        /// Virtual so derived tables can add entries. CommandTarget is set so each command routes
        /// to this table even while the menu holds focus.
        /// </summary>
        protected virtual void SetupContextMenu(ContextMenu menu)
        {
            menu.Items.Add(new MenuItem() { Command = HideColumnsCommand, CommandTarget = this, Style = RoutedUICommandEx.MenuItemStyle });
            menu.Items.Add(new MenuItem() { Command = CommandHelper.ViewCommand, CommandTarget = this, Style = RoutedUICommandEx.MenuItemStyle });
            menu.Items.Add(new MenuItem() { Command = CommandHelper.RemoveCommand, CommandTarget = this, Style = RoutedUICommandEx.MenuItemStyle });
            menu.Items.Add(new MenuItem() { Command = CommandHelper.SelectCommand, CommandTarget = this, Style = RoutedUICommandEx.MenuItemStyle });
        }

        /// <summary>
        /// Has three outcomes. If filtering is off and the view cannot filter, nothing happens. If
        /// exactly one of the two is false, an existing Filter is removed where the view can
        /// filter; for example, UseItemsFiltering false on a filterable view clears Filter. If both
        /// are true, the property conditions are rebuilt and applied.
        /// </summary>
        protected void SetFilter()
        {
            var itemCollection = Items;
            var canFilter = Items.CanFilter;
            if (!UseItemsFiltering && !canFilter)
            {
                return;
            }
            else if (!UseItemsFiltering || !canFilter)
            {
                if (itemCollection.Filter != null && canFilter)
                {
                    itemCollection.Filter = null;
                }

                return;
            }

            var itemsFilters = ItemsFilters;
            // Only FiltersFromProperties is rebuilt; AdditionalFilters keeps its conditions.
            using (itemsFilters.SuppressChangeNotifications())
            {
                itemsFilters.FiltersFromProperties.Clear();
                FillItemsConditionFromProperties(itemsFilters.FiltersFromProperties);
            }

            // When SetConditionFilterToView is false, the condition is rebuilt but not passed to
            // DoSetFilterToItems.
            if (SetConditionFilterToView)
            {
                ////Wenn vorhanden, eine eventuell in Bearbeitung befindliche Zeile abbrechen
                CancelEdit();

                ////Die neue Sicht auf den ItemsSource holen, wichtig ist das Cancel vorher zu rufen
                using (itemCollection.DeferRefresh())
                {
                    // DeferRefresh holds the view's refresh until the using block ends, so there
                    // is one refresh.
                    DoSetFilterToItems();
                }
            }
        }

        private static void OnColumnComparisonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnCustomComparerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PropertyTable).SetCustomComparer();
        }

        private static void OnInvisiblePropertyNamesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = d as PropertyTable;

            if (!p._skipInvisiblePropertyNamesChanged)
            {
                p.ApplyInvisiblePropertyNamesToColumns();
            }

            // Runs even when the column update is skipped, because hidden names change which
            // property conditions go into the filter.
            p.SetFilter();
        }

        private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PropertyTable).OnPropertiesChanged(e);
        }

        private static void OnPropertyProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PropertyTable).OnPropertyProviderChanged(e);
        }

        private static void OnUseItemsFilteringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PropertyTable).SetFilter();
        }

        /// <summary>
        /// A column dragged by the user writes the new order back into PropertiesNamesOrder.
        /// </summary>
        protected override void OnColumnReordered(DataGridColumnEventArgs e)
        {
            base.OnColumnReordered(e);

            ////Die Reihenfolge der Properties im PropertiesNamesOrder speichern
            UpdatePropertiesNamesOrderFromColumns();
        }

        /// <summary>
        /// When IgnoresReturn is set, the Return key never reaches the DataGrid's own key handling;
        /// all other keys do.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!(_ignoresReturnCache && (e.Key == Key.Return)))
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Subscribers are told before the base DataGrid handles the change.
            ItemsCollectionChanged?.Invoke(this, e);

            base.OnItemsChanged(e);
        }

        /// <summary>
        /// The new source needs new properties and, on its default view, the comparer again;
        /// DeferRefresh turns both into one refresh.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            using (Items.DeferRefresh())
            {
                GenerateProperties();

                // Vergleichsmethoden setzen
                SetCustomComparer();
            }
        }

        /// <summary>
        /// New columns get their stored widths and visibility is applied to all columns. Order is
        /// reapplied only for actions other than Remove and Reset.
        /// </summary>
        protected virtual void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!e.NewItems.IsNullOrEmpty())
            {
                SetColumnsSizeFromUserSettings(e.NewItems.OfType<DataGridColumn>().ToArray());
            }

            ApplyInvisiblePropertyNamesToColumns();

            // Wenn durch die Column Änderung keine Properties entfernt wurden die
            // Sortierung der Columns vom PropertiesNamesOrder setzen
            if (e.Action != NotifyCollectionChangedAction.Remove && e.Action != NotifyCollectionChangedAction.Reset)
            {
                UpdateColumnsOrderFromPropertiesNamesOrder();
            }
        }

        /// <summary>
        /// Loads the settings stored under this control's path when the control loads.
        /// </summary>
        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (AutoLoadAndStoreUserSettings)
            {
                Common.UserSettings.Helper.LoadUserSettings(this);
            }
        }

        /// <summary>
        /// Stores the current settings when the control unloads.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (AutoLoadAndStoreUserSettings)
            {
                Common.UserSettings.Helper.StoreSettings(this);
            }
        }

        /// <summary>
        /// Hiding columns is offered only when there are properties.
        /// </summary>
        private void OnCanHideColumns(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Properties.IsNullOrEmpty();
        }

        /// <summary>
        /// Shows a property selector through NavigationService with the visible properties
        /// preselected. On a true result every property left unselected becomes invisible: with A,
        /// B, C and A and C selected, InvisiblePropertyNames becomes ["B"]. The HashSet removes
        /// duplicate names.
        /// </summary>
        private void OnHideColumns(object sender, ExecutedRoutedEventArgs e)
        {
            var navigationService = NavigationService.Current;

            if (navigationService == null)
            {
                return;
            }

            var viewmodel = new PropertiesSelectorViewModel(Properties);

            if (VisibleProperties != null)
            {
                viewmodel.SelectedProperties.Add(VisibleProperties);
            }

            // GetValueOrDefault treats a null result the same as false, so nothing changes.
            if (navigationService.NavigateTo(viewmodel).GetValueOrDefault())
            {
                var allSelected = Properties.ToList();
                allSelected.Remove(viewmodel.SelectedProperties);
                var invisibleColNames = new HashSet<string>(allSelected.Select(p => p.Name));
                InvisiblePropertyNames = invisibleColNames.ToArray();
            }

            // Clears the view model whether or not the dialog was confirmed.
            viewmodel.Clear();
        }

        /// <summary>
        /// Reapplies stored property conditions only if they were captured for this same path. Then
        /// it refilters, reapplies column order and moves the collection listener to the new list.
        /// </summary>
        private void OnPropertiesChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!_propertyTableSettings.IsNull() && (_propertyTableSettings.Item1 == Id))
            {
                _propertyTableSettings.Item2.SetupPropertyConditions(this);
            }

            SetFilter();

            UpdateColumnsOrderFromPropertiesNamesOrder();

            // CollectionChanged Event vom alten Wert deregistrieren
            if (e.OldValue is ObservableCollection<IProperty>)
            {
                CollectionChangedEventManager.RemoveListener(e.OldValue as ObservableCollection<IProperty>, this);
            }

            // CollectionChanged Event registrieren, um Auswirkungen spüren zu können
            if (e.NewValue is ObservableCollection<IProperty>)
            {
                CollectionChangedEventManager.AddListener(e.NewValue as ObservableCollection<IProperty>, this);
            }

        }

        private void OnPropertiesNamesOrderChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateColumnsOrderFromPropertiesNamesOrder();
        }

        /// <summary>
        /// Expects the popup's Tag to hold the PropertiesSelectorViewModel. It unhooks itself,
        /// stops listening to that view model's selection and clears it.
        /// </summary>
        private void OnPropertiesSelectorPopupClosed(object sender, EventArgs e)
        {
            (sender as Popup).Closed -= OnPropertiesSelectorPopupClosed;

            var sel = (sender as Popup).Tag as PropertiesSelectorViewModel;
            var selectedProperties = sel.SelectedProperties;

            CollectionChangedEventManager.RemoveListener(selectedProperties, this);
            selectedProperties.Clear();
        }

        /// <summary>
        /// Subscribes to the new provider before unsubscribing from the old one, then produces
        /// properties again from the current source.
        /// </summary>
        private void OnPropertyProviderChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                WeakEvent.PropertyProviderNeedDoPropertiesOfWeakEventManager.AddListener(e.NewValue as IPropertyProvider, this);
            }

            if (e.OldValue != null)
            {
                WeakEvent.PropertyProviderNeedDoPropertiesOfWeakEventManager.RemoveListener(e.OldValue as IPropertyProvider, this);
            }

            GenerateProperties();
        }

        /// <summary>
        /// Marks the event handled only when the mouse is over a row, so double-clicks on headers
        /// or empty space pass through.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var element = e.MouseDevice.DirectlyOver as FrameworkElement;
            if (element != null)
            {
                _doubleClickedRow = LorsaRa.UI.WPF.Helper.FindParent<DataGridRow>(element);
                if (_doubleClickedRow != null)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Raises the event once per recorded row and then clears the row, so a later click does
        /// not raise it again.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_doubleClickedRow != null)
            {
                RaiseEvent(new RoutedEventArgs(RowDoubleClickedEvent, this));
                _doubleClickedRow = null;
            }
        }

        /// <summary>
        /// The sender list is treated as the set of properties to hide.
        /// </summary>
        private void OnSelectedPropertiesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateVisibleColumns(sender as IList<IProperty>);
        }

        /// <summary>
        /// Anzeigt/Versteckt die DataGrid-Spalten abhängig von invisiblePropertyNames
        /// </summary>
        private void ApplyInvisiblePropertyNamesToColumns()
        {
            // Returns when there are no columns. A null InvisiblePropertyNames shows every column;
            // otherwise each column is hidden only if its property's name is in the list.
            var cols = Columns;

            if (cols.IsNullOrEmpty())
            {
                return;
            }

            // A snapshot array, so the name source is enumerated once rather than once per column.
            var invisPropNames = InvisiblePropertyNames.IsNull() ? null : InvisiblePropertyNames.ToArray();

            if (invisPropNames == null)
            {
                // Alle bleiben bzw. waren bereits sichtbar. Also einfach setzen
                foreach (var col in cols)
                {
                    col.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // Sichtbarkeit entsprechend der InvisiblePropertyNames setzen
                foreach (var col in cols)
                {
                    var prop = Property(col);
                    // Columns whose header is not an IProperty stay visible. With names ["B"], the
                    // column headed by B collapses and A stays visible.
                    col.Visibility = (prop.IsNull() || (!invisPropNames.Contains(prop.Name, null))).ToVisibility(Visibility.Collapsed);
                }
            }
        }

        private DataGridColumn Column(IProperty property)
        {
            // Matches by reference to the property object held in the column header.
            return Columns.Where(c => (object)Property(c) == (object)property).FirstOrDefault();
        }

        /// <summary>
        /// Without a provider Properties is left unchanged. A null source or an empty result sets
        /// it to null; otherwise a fresh collection is assigned, and that assignment runs
        /// OnPropertiesChanged.
        /// </summary>
        private void GenerateProperties()
        {
            var itemsSource = ItemsSource;
            var provider = PropertyProvider;

            if (provider.IsNull())
            {
                return;
            }

            var properties = itemsSource.IsNull() ? null : provider.PropertiesOf(itemsSource);
            Properties = properties.IsNullOrEmpty() ? null : new ObservableCollection<IProperty>(properties);
        }

        private IProperty Property(DataGridColumn column)
        {
            // A column belongs to a property only when its Header is that IProperty.
            return column.Header as IProperty;
        }

        /// <summary>
        /// Stored widths are applied only when the settings were captured for this same path.
        /// </summary>
        private void SetColumnsSizeFromUserSettings(DataGridColumn[] dataGridColumns)
        {
            if (_propertyTableSettings.IsNull() || (_propertyTableSettings.Item1 != Id))
            {
                return;
            }

            _propertyTableSettings.Item2.SetupColumnsSize(dataGridColumns, LorsaRa.UI.WPF.UserSettings.Helper.GetAbsoluteControlPath(this));
        }

        /// <summary>
        /// Only a ListCollectionView supports CustomSort. The comparer is assigned only when it
        /// differs from the current one; a null comparer removes custom sorting.
        /// </summary>
        private void SetCustomComparer()
        {
            var comparer = CustomComparer;

            ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
            if (view is ListCollectionView)
            {
                ListCollectionView lstView = (ListCollectionView)view;

                if (lstView != null && lstView.CustomSort != comparer)
                {
                    lstView.CustomSort = comparer;
                }
            }
        }

        /// <summary>
        /// Does nothing when suppressed, during a write-back from the columns, or when no order is
        /// stored.
        /// </summary>
        private void UpdateColumnsOrderFromPropertiesNamesOrder()
        {
            if (SuppressSetColumnsOrderFromPropertiesName)
            {
                return;
            }

            var propertyNamesOrder = PropertiesNamesOrder;

            if (_skipUpdateColumnsOrderFromPropertiesNamesOrder || propertyNamesOrder.IsNullOrEmpty())
            {
                return;
            }

            // Versuchen die Reihenfolge aus der PropertiesNamesOrder der PropertyTable in die Columns zu übertragen
            if (Columns != null)
            {
                Helper.UpdateColumnsOrder(Columns, propertyNamesOrder);
            }
        }

        /// <summary>
        /// Die Reihenfolge der Columns in die PropertiesNamesOrder-Eigenschaft der PropertiesTable übertragen.
        /// </summary>
        private void UpdatePropertiesNamesOrderFromColumns()
        {
            // Orders columns by DisplayIndex and keeps the names of property-headed columns. For
            // example, display indexes A=2, B=0, C=1 give ["B","C","A"]. The skip flag keeps the
            // resulting change callback from reordering the columns again.
            if (SuppressSetColumnsOrderFromPropertiesName)
            {
                return;
            }

            _skipUpdateColumnsOrderFromPropertiesNamesOrder = true;

            var columns = Columns.OrderBy(c => c.DisplayIndex);

            PropertiesNamesOrder = columns.Select(c =>
            {
                var p = Property(c);

                return p != null ? p.Name : null;
            }).NonNull().ToArray();

            _skipUpdateColumnsOrderFromPropertiesNamesOrder = false;
        }

        /// <summary>
        /// Each column whose property is in the list collapses and every other column is shown. The
        /// names are then written to InvisiblePropertyNames with the skip flag set, so the callback
        /// does not apply visibility a second time.
        /// </summary>
        private void UpdateVisibleColumns(IList<IProperty> invisibleProperties)
        {
            if (_skipUpdateVisibleColumns)
            {
                return;
            }

            try
            {
                _skipUpdateVisibleColumns = true;

                foreach (var c in Columns)
                {
                    var p = Property(c);
                    c.Visibility = p.IsNull() ? Visibility.Visible : (!invisibleProperties.Contains(p)).ToVisibility(Visibility.Collapsed);
                }

                _skipInvisiblePropertyNamesChanged = true;

                InvisiblePropertyNames = invisibleProperties.Select(p => p.Name).ToArray();

                _skipInvisiblePropertyNamesChanged = false;
            }
            finally
            {
                // In finally, so the re-entrancy guard is cleared even if an exception is thrown.
                _skipUpdateVisibleColumns = false;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It disposes and clears the timer under the lock, so the
        /// next change starts a new countdown. The filter itself is applied asynchronously on the
        /// UI thread through the Dispatcher.
        /// </summary>
        private void OnConditionFilterTimerElapsed(object sender, ElapsedEventArgs e)
        {
            lock (_syncRoot)
            {
                if (_conditionFilterTimer != null)
                {
                    _conditionFilterTimer.Elapsed -= OnConditionFilterTimerElapsed;
                    _conditionFilterTimer.Dispose();
                    _conditionFilterTimer = null;
                }

                Dispatcher.BeginInvoke(new Action(() =>
                                                  {
                                                      DoSetFilterToItems();
                                                  }));
            }
        }

        /// <summary>
        /// Filter condition made of two lists: FiltersFromProperties, which SetFilter rebuilds, and
        /// AdditionalFilters, which SetFilter leaves untouched.
        /// </summary>
        public class ItemsFilterCondition : ConditionGroupBase<object>
        {
            private NotifyChangeList<ICondition<object>> _additionalFilters;

            private NotifyChangeList<ICondition<object>> _filtersFromProperties;

            public ItemsFilterCondition()
            {
                AdditionalFilters = new NotifyChangeList<ICondition<object>>();
                FiltersFromProperties = new NotifyChangeList<ICondition<object>>();
            }

            public NotifyChangeList<ICondition<object>> AdditionalFilters
            {
                get { return _additionalFilters; }
                private set
                {
                    SetValue(nameof(AdditionalFilters), value != _additionalFilters, value, ref _additionalFilters);
                }
            }

            public NotifyChangeList<ICondition<object>> FiltersFromProperties
            {
                get { return _filtersFromProperties; }
                private set
                {
                    SetValue(nameof(FiltersFromProperties), _filtersFromProperties != value, value, ref _filtersFromProperties);
                }
            }

            /// <summary>
            /// Replaces the lists on the base clone with CloneOrDefault copies of this instance's
            /// lists.
            /// </summary>
            protected override object DoClone(object context)
            {
                ItemsFilterCondition clone = (base.DoClone(context) as ItemsFilterCondition);
                clone.AdditionalFilters = _additionalFilters.CloneOrDefault();
                clone.FiltersFromProperties = _filtersFromProperties.CloneOrDefault();
                return clone;
            }

            /// <summary>Removes all conditions.</summary>
            public void Clear()
            {
                _filtersFromProperties.Clear();
                _additionalFilters.Clear();
            }

            protected override LogicalMultaryOperators GetOperation()
            {
                // All children are combined with a logical AND.
                return LogicalMultaryOperators.And;
            }

            protected override IEnumerable<ICondition<object>> ChildrenInternal
            {
                get
                {
                    // Property-derived conditions come first, followed by the additional ones.
                    return _filtersFromProperties.Concat(_additionalFilters);
                }
            }
        }
    }
}
