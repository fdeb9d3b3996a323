/*
 * A WPF control that shows the properties of its Value as a sorted, optionally grouped collection
 * view and manages keyboard focus among the property rows. The list comes either from
 * ValueProperties set directly or from ValuePropertyProvider.PropertiesOf(Value), and is
 * regenerated when Value, the provider or a weak provider event changes. Setting a list directly
 * clears the provider, and changing the provider clears a generated list. Every list change flows
 * into RegenerateValuePropertiesView, which rebuilds ValuePropertiesView with Helper.CreateView
 * and then restores or sets focus. Focus requests are kept in _focusedProperty, tried at once, and
 * retried on a timer or when item containers finish generating, with timer state guarded by a
 * static lock object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Common.WPF;
using LorsaRa.UI.WPF.Colors;
using LorsaRa.UI.WPF.WeakEvent;
using LorsaRa.UI.WPF.UserSettings;

namespace LorsaRa.UI.WPF.PropertyDefinitions
{
    /// <summary>
    /// Represents the control for the properties.
    /// </summary>
    [System.Windows.StyleTypedPropertyAttribute(Property = "ValuePropertyContainerStyle", StyleTargetType = typeof(PropertiesControl))]
    [System.Windows.StyleTypedPropertyAttribute(Property = "ValuePropertiesContainerStyle", StyleTargetType = typeof(ItemsControl))]
    public class PropertiesControl : ValueControl, IWeakEventListener
    {
        #region Dependency properties

        #region ShowGroups

        /// <summary>
        /// Passed to Helper.CreateView, so changing it rebuilds the view through
        /// RegeneratePropertiesViewCallback; default true.
        /// </summary>
        public static readonly DependencyProperty ShowGroupsProperty =
            DependencyProperty.Register("ShowGroups", typeof(bool), typeof(PropertiesControl),
            new UIPropertyMetadata(true, RegeneratePropertiesViewCallback)
            );

        #endregion

        #region PropertyHeaderTemplate

        public static readonly DependencyProperty PropertyHeaderTemplateProperty =
            DependencyProperty.Register("PropertyHeaderTemplate", typeof(DataTemplate), typeof(PropertiesControl)
            );

        #endregion

        #region ValuePropertyProvider

        /// <summary>
        /// Changing the provider moves weak-event listening and subprovider registrations from the
        /// old provider to the new one and regenerates the list; see
        /// OnValuePropertyProviderChanged.
        /// </summary>
        public static readonly DependencyProperty ValuePropertyProviderProperty =
         DependencyProperty.Register("ValuePropertyProvider", typeof(IPropertyProvider), typeof(PropertiesControl),
         new UIPropertyMetadata(OnValuePropertyProviderChanged));

        #endregion

        #region ValuePropertyContainerStyle

        public static readonly DependencyProperty ValuePropertyContainerStyleProperty =
            DependencyProperty.Register("ValuePropertyContainerStyle", typeof(Style), typeof(PropertiesControl)
            );

        #endregion

        #region ValueProperties

        /// <summary>
        /// Setting this from outside replaces any generated list and sets ValuePropertyProvider to
        /// null. GenerateValueProperties also writes it, under a guard flag that keeps the
        /// provider.
        /// </summary>
        public static readonly DependencyProperty ValuePropertiesProperty =
            DependencyProperty.Register("ValueProperties", typeof(IEnumerable<IProperty>), typeof(PropertiesControl),
            new UIPropertyMetadata(OnValuePropertiesChanged)
            );

        #endregion

        #region ValuePropertiesView

        /// <summary>
        /// Read-only to callers: only the private setter of ValuePropertiesView writes through this
        /// key, from RegenerateValuePropertiesView.
        /// </summary>
        private static readonly DependencyPropertyKey ValuePropertiesViewPropertyKey =
            DependencyProperty.RegisterReadOnly("ValuePropertiesView", typeof(ICollectionView), typeof(PropertiesControl),
                null);

        public static readonly DependencyProperty ValuePropertiesViewProperty = ValuePropertiesViewPropertyKey.DependencyProperty;
        #endregion ValuePropertiesView

        #region ValuePropertiesComparer

        /// <summary>
        /// Passed to Helper.CreateView for ordering, so a new comparer rebuilds the view.
        /// </summary>
        public static readonly DependencyProperty ValuePropertiesComparerProperty =
            DependencyProperty.Register("ValuePropertiesComparer",
                typeof(PropertiesComparer), typeof(PropertiesControl),
                new PropertyMetadata(OnValuePropertiesComparerChanged));

        #endregion

        #region ValuePropertiesContainerStyle

        public static readonly DependencyProperty ValuePropertiesContainerStyleProperty =
            DependencyProperty.Register("ValuePropertiesContainerStyle", typeof(Style), typeof(PropertiesControl));

        #endregion

        #region ValuePropertiesContainerRowGroupStyle

        public static readonly DependencyProperty ValuePropertiesContainerRowGroupStyleProperty =
            DependencyProperty.Register("ValuePropertiesContainerRowGroupStyle", typeof(GroupStyle), typeof(PropertiesControl));

        #endregion

        #region ValuePropertiesContainerGroupStyle

        public static readonly DependencyProperty ValuePropertiesContainerGroupStyleProperty =
            DependencyProperty.Register("ValuePropertiesContainerGroupStyle", typeof(GroupStyle), typeof(PropertiesControl));
        #endregion ValuePropertiesContainerRowGroupStyle

        #region PropertyHeaderColumnStyle

        public static readonly DependencyProperty PropertyHeaderColumnStyleProperty =
            DependencyProperty.Register("PropertyHeaderColumnStyle", typeof(Style), typeof(PropertiesControl));

        #endregion

        #region PropertyValueColumnStyle

        public static readonly DependencyProperty PropertyValueColumnStyleProperty =
            DependencyProperty.Register("PropertyValueColumnStyle", typeof(Style), typeof(PropertiesControl));

        #endregion

        #region FocusOnPropertyName

        /// <summary>
        /// Name of the property to focus instead of the first one. It is matched against
        /// IProperty.Name and falls back to the first property when nothing matches.
        /// </summary>
        public static readonly DependencyProperty FocusOnPropertyNameProperty =
              DependencyProperty.Register("FocusOnPropertyName", typeof(string), typeof(PropertiesControl),
                new PropertyMetadata(null));

        #endregion

        #region FocusOnLoaded

        /// <summary>
        /// When true, the first property, or the one named by FocusOnPropertyName, gets focus on
        /// load and after each view rebuild that has no earlier focus to restore.
        /// </summary>
        public static readonly DependencyProperty FocusOnLoadedProperty =
            DependencyProperty.Register("FocusOnLoaded", typeof(bool), typeof(PropertiesControl),
                new PropertyMetadata(false)
            );

        #endregion

        #region ShowLastSeparator

        /// <summary>
        /// When false, SeparatorVisibilityConverter collapses the separator of the last item in the
        /// view.
        /// </summary>
        public static readonly DependencyProperty ShowLastSeparatorProperty =
            DependencyProperty.Register("ShowLastSeparator", typeof(bool), typeof(PropertiesControl),
                new PropertyMetadata(true)
            );

        #endregion

        #region VerticalSeparatorVisibility

        public static readonly DependencyProperty VerticalSeparatorVisibilityProperty =
            DependencyProperty.Register("VerticalSeparatorVisibility", typeof(Visibility), typeof(PropertiesControl),
                new PropertyMetadata(Visibility.Visible)
            );

        #endregion VerticalSeparatorVisibility

        #region HorizontalSeparatorVisibility

        /// <summary>
        /// Any value other than Visible is returned by SeparatorVisibilityConverter for every row,
        /// ahead of the last-separator rule.
        /// </summary>
        public static readonly DependencyProperty HorizontalSeparatorVisibilityProperty =
            DependencyProperty.Register("HorizontalSeparatorVisibility", typeof(Visibility), typeof(PropertiesControl),
                new PropertyMetadata(Visibility.Visible)
            );

        #endregion HorizontalSeparatorVisibility

        #region PropertyValuesHorizontalAlignment

        public static readonly DependencyProperty PropertyValuesHorizontalAlignmentProperty =
            DependencyProperty.Register("PropertyValuesHorizontalAlignment", typeof(HorizontalAlignment), typeof(PropertiesControl),
                new PropertyMetadata(HorizontalAlignment.Stretch)
            );

        #endregion PropertyValuesHorizontalAlignment

        #region UseRowGroups

        /// <summary>
        /// Affects both the view built by CreateView and the template chosen by
        /// ItemDataTemplateSelector, so changing it rebuilds the view; default false.
        /// </summary>
        public static readonly DependencyProperty UseRowGroupsProperty =
            DependencyProperty.Register("UseRowGroups", typeof(bool), typeof(PropertiesControl),
            new UIPropertyMetadata(false, RegeneratePropertiesViewCallback)
            );

        #endregion

        #endregion Dependency properties

        #region Resource keys

        /// <summary>
        /// Keys scoped to PropertiesControl, so styles and templates can refer to these group
        /// styles by type and name.
        /// </summary>
        public static ComponentResourceKey GroupStyleKey;
        public static ComponentResourceKey RowGroupStyleKey;
        public static ComponentResourceKey WrappingGroupStyleKey;

        /// <summary>
        /// Shared by all instances. It is resolved by the first instance constructed and then
        /// reused as the starting ValuePropertiesContainerStyle of each instance.
        /// </summary>
        private static Style DefaultValuePropertiesContainerStyle;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="PropertiesControl"/> type.
        /// </summary>
        static PropertiesControl()
        {
            // Makes WPF apply the theme style keyed by PropertiesControl rather than the base
            // class style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertiesControl),
                                                    new FrameworkPropertyMetadata(typeof(PropertiesControl))
            );

            GroupStyleKey = new ComponentResourceKey(typeof(PropertiesControl), "GroupStyle");
            RowGroupStyleKey = new ComponentResourceKey(typeof(PropertiesControl), "RowGroupStyle");
            WrappingGroupStyleKey = new ComponentResourceKey(typeof(PropertiesControl), "WrappingGroupStyle");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertiesControl"/> class.
        /// </summary>
        public PropertiesControl()
        {
            // Resolved through this instance's FindResource, so the resource scope of the first
            // instance decides the value every later instance receives.
            if (DefaultValuePropertiesContainerStyle == null)
            {
                DefaultValuePropertiesContainerStyle =
                    this.FindResource(new ComponentResourceKey(typeof(ColorPicker), "PropertiesControlTreeViewItemStyle")) 
									as Style;
            }
            ValuePropertiesContainerStyle = DefaultValuePropertiesContainerStyle;
            // OnLoaded unsubscribes itself, so the load-time focus runs once per instance.
            Loaded += OnLoaded;

            // The selector holds this control so it can read UseRowGroups each time it picks an
            // item template.
            ItemTemplateSelector = new ItemDataTemplateSelector(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the PropertyHeaderTemplate.
        /// </summary>
        public DataTemplate PropertyHeaderTemplate
        {
            get { return (DataTemplate)GetValue(PropertyHeaderTemplateProperty); }
            set { SetValue(PropertyHeaderTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ValuePropertyProvider.
        /// </summary>
        public IPropertyProvider ValuePropertyProvider
        {
            get { return (IPropertyProvider)GetValue(ValuePropertyProviderProperty); }
            set { SetValue(ValuePropertyProviderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ValuePropertyContainerStyle.
        /// </summary>
        public Style ValuePropertyContainerStyle
        {
            get { return (Style)GetValue(ValuePropertyContainerStyleProperty); }
            set { SetValue(ValuePropertyContainerStyleProperty, value); }
        }


        /// <summary>
        /// Gets or sets the ValueProperties.
        /// </summary>
        public IEnumerable<IProperty> ValueProperties
        {
            get { return (IEnumerable<IProperty>)GetValue(ValuePropertiesProperty); }
            set { SetValue(ValuePropertiesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ValuePropertiesView.
        /// </summary>
        public ICollectionView ValuePropertiesView
        {
            get { return (ICollectionView)GetValue(ValuePropertiesViewProperty); }
            private set { SetValue(ValuePropertiesViewPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the ValuePropertiesComparer.
        /// </summary>
        public PropertiesComparer ValuePropertiesComparer
        {
            get { return (PropertiesComparer)GetValue(ValuePropertiesComparerProperty); }
            set { SetValue(ValuePropertiesComparerProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ValuePropertiesContainerStyle.
        /// </summary>
        public Style ValuePropertiesContainerStyle
        {
            get { return (Style)GetValue(ValuePropertiesContainerStyleProperty); }
            set { SetValue(ValuePropertiesContainerStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ValuePropertiesContainerGroupStyle.
        /// </summary>
        public GroupStyle ValuePropertiesContainerGroupStyle
        {
            get { return (GroupStyle)GetValue(ValuePropertiesContainerGroupStyleProperty); }
            set { SetValue(ValuePropertiesContainerGroupStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ValuePropertiesContainerRowGroupStyle.
        /// </summary>
        public GroupStyle ValuePropertiesContainerRowGroupStyle
        {
            get { return (GroupStyle)GetValue(ValuePropertiesContainerRowGroupStyleProperty); }
            set { SetValue(ValuePropertiesContainerRowGroupStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PropertyHeaderColumnStyle.
        /// </summary>
        public Style PropertyHeaderColumnStyle
        {
            get { return (Style)GetValue(PropertyHeaderColumnStyleProperty); }
            set { SetValue(PropertyHeaderColumnStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PropertyValueColumnStyle.
        /// </summary>
        public Style PropertyValueColumnStyle
        {
            get { return (Style)GetValue(PropertyValueColumnStyleProperty); }
            set { SetValue(PropertyValueColumnStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ShowGroups.
        /// </summary>
        public bool ShowGroups
        {
            get { return (bool)GetValue(ShowGroupsProperty); }
            set { SetValue(ShowGroupsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the UseRowGroups.
        /// </summary>
        public bool UseRowGroups
        {
            get { return (bool)GetValue(UseRowGroupsProperty); }
            set { SetValue(UseRowGroupsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the FocusOnLoaded.
        /// </summary>
        public bool FocusOnLoaded
        {
            get { return (bool)GetValue(FocusOnLoadedProperty); }
            set { SetValue(FocusOnLoadedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the FocusOnPropertyName.
        /// </summary>
        public string FocusOnPropertyName
        {
            get { return (string)GetValue(FocusOnPropertyNameProperty); }
            set { SetValue(FocusOnPropertyNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ShowLastSeparator.
        /// </summary>
        public bool ShowLastSeparator
        {
            get { return (bool)GetValue(ShowLastSeparatorProperty); }
            set { SetValue(ShowLastSeparatorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the VerticalSeparatorVisibility.
        /// </summary>
        public Visibility VerticalSeparatorVisibility
        {
            get { return (Visibility)GetValue(VerticalSeparatorVisibilityProperty); }
            set { SetValue(VerticalSeparatorVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HorizontalSeparatorVisibility.
        /// </summary>
        public Visibility HorizontalSeparatorVisibility
        {
            get { return (Visibility)GetValue(HorizontalSeparatorVisibilityProperty); }
            set { SetValue(HorizontalSeparatorVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PropertyValuesHorizontalAlignment.
        /// </summary>
        public HorizontalAlignment PropertyValuesHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(PropertyValuesHorizontalAlignmentProperty); }
            set { SetValue(PropertyValuesHorizontalAlignmentProperty, value); }
        }



        /// <summary>
        /// Created once per instance in the constructor and tied to this control.
        /// </summary>
        public ItemDataTemplateSelector ItemTemplateSelector { get; }
        #endregion

        #region Methods

        /// <summary>
        /// Tries to focus the first focusable child of the PropertyControl that shows the given
        /// property. It returns the result of Focus(), or false when any step finds nothing. The
        /// property is stored in _focusedProperty first and stays there on every false return, so
        /// the timer and the container-generator handler can retry it. Only a found focusable
        /// control clears it. The static sentinel _tmpFirstProperty stands for the first item of
        /// the view.
        /// </summary>
        public bool FocusOnPropertyPresenter(IProperty property)
        {
            _focusedProperty = property;
            if (_focusedProperty == _tmpFirstProperty)
            {
                if (ValuePropertiesView != null)
                {
                    // The sentinel resolves to the first item, or to null when the view is empty,
                    // which returns false below.
                    _focusedProperty = LorsaRa.Common.Collections.Helper.FirstOrDefault<IProperty>(ValuePropertiesView, null);
                }
                else
                {
                    // reset property, cause we could request the focus on the second request while the first request already resides in no property.
                    _focusedProperty = null;
                }
            }
            if (_focusedProperty == null)
            {
                return false;
            }
            // The row control is looked up by the argument, and matching is done by Id rather than
            // by reference.
            PropertyControl propertyPresenter = FindPropertyControl(property);
            if (propertyPresenter.IsNull())
            {
                return false;
            }
            Control focusableControl = Helper.FindFocusableChild(propertyPresenter);
            if (focusableControl.IsNull())
            {
                return false;
            }
            // The pending request is cleared before Focus() is called, so a false result from
            // Focus() is not retried.
            _focusedProperty = null;
            return focusableControl.Focus();
        }

        /// <summary>
        /// Searches the children gathered by AllChildrenWithLeafFilter for the first
        /// PropertyControl whose PropertyProperty value has the same Id as the given property. Null
        /// input or no match gives null.
        /// </summary>
        public PropertyControl FindPropertyControl(IProperty property)
        {
            if (property == null)
            {
                return null;
            }
            var propertyControls = this.AllChildrenWithLeafFilter(p => p is PropertyControl).OfType<PropertyControl>();
            return propertyControls.FirstOrDefault(p =>
                                                    {
                                                        IProperty prop = p.GetValue(PropertyControl.PropertyProperty) as IProperty;
                                                        // string.Equals compares ordinally, so Ids differing
                                                        // only in case do not match. Two null Ids count as
                                                        // equal.
                                                        return prop != null && string.Equals(prop.Id, property.Id);
                                                    }
                    );
        }

        /// <summary>
        /// Cancels any pending retry, records the request, tries to focus at once and, if that
        /// fails, starts a timer that retries after delay milliseconds (100 by default). When the
        /// property is null or the item containers have not started generating, only the request is
        /// stored, and OnItemContainerGeneratorStatusChanged acts on it later. The static sentinel
        /// doubles as the lock shared with OnTimerElapsed, which runs on a timer thread.
        /// </summary>
        public void FocusOnPropertyPresenterWithDelay(IProperty property, double delay = 100)
        {
            lock (_tmpFirstProperty)
            {
                // The previous timer is stopped and unhooked first, so an older request cannot
                // fire after this one.
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Elapsed -= OnTimerElapsed;
                    _timer.Dispose();
                    _timer = null;
                }
                _focusedProperty = property;
                // _itemContainerGenerator stays null until OnApplyTemplate has run.
                if (property == null || _itemContainerGenerator == null || _itemContainerGenerator.Status == GeneratorStatus.NotStarted)
                {
                    return;
                }
                if (FocusOnPropertyPresenter(_focusedProperty))
                {
                    return;
                }
                // System.Timers.Timer raises Elapsed on a pool thread. OnTimerElapsed disposes the
                // timer and sends the retry to the dispatcher.
                _timer = new System.Timers.Timer();
                _timer.Elapsed += OnTimerElapsed;
                _timer.Interval = delay;
                _timer.Start();
            }
        }

        /// <summary>
        /// Picks the first item of the view, or the item whose Name equals FocusOnPropertyName when
        /// one matches, and requests focus with the default delay. Example: for a view [Width,
        /// Height], the name "Height" gives Height and "Depth" gives Width. With no view yet the
        /// sentinel is requested, and FocusOnPropertyPresenter resolves it to the first item.
        /// </summary>
        public void FocusOnFirstOrGivenPropertyPresenterWithDelay()
        {
            IProperty property = _tmpFirstProperty;
            if (ValuePropertiesView != null)
            {
                property = LorsaRa.Common.Collections.Helper.FirstOrDefault<IProperty>(ValuePropertiesView, null);
                if (!FocusOnPropertyName.IsNullOrEmpty())
                {
                    property = ValuePropertiesView.OfType<IProperty>().FirstOrDefault(p => p.Name == FocusOnPropertyName, property);
                }
            }
            FocusOnPropertyPresenterWithDelay(property);
        }

        /// <summary>
        /// Walks up from the keyboard-focused element to its nearest PropertyControl ancestor and
        /// returns that control's Property. The result is null when nothing is focused, the focused
        /// element is not a FrameworkElement, or it sits outside any PropertyControl.
        /// </summary>
        public IProperty GetFocusedProperty()
        {
            FrameworkElement focusedControl = Keyboard.FocusedElement as FrameworkElement;
            if (focusedControl == null)
            {
                return null;
            }
            PropertyControl propertyControl = focusedControl.FindParent<PropertyControl>();
            if (propertyControl == null)
            {
                return null;
            }
            return propertyControl.Property;
        }

        /// <summary>
        /// Moves focus to the item after the focused property in ValuePropertiesView, without
        /// wrapping. Index access needs a ListCollectionView, so any other view type gives false.
        /// Example: with Count 3, focus on index 0 moves to index 1, and focus on index 2 returns
        /// false.
        /// </summary>
        public bool MoveFocusToNextPropertyPresenter()
        {
            IProperty property = GetFocusedProperty();
            if (property == null)
            {
                return false;
            }
            var view = ValuePropertiesView as ListCollectionView;
            if (view == null)
            {
                return false;
            }
            // IndexOf gives -1 for a property not in the view. That passes the check below, so
            // focus moves to index 0.
            int index = view.IndexOf(property);
            if (index < view.Count - 1)
            {
                index++;
                return FocusOnPropertyPresenter(view.GetItemAt(index) as IProperty);
            }
            return false;
        }

        /// <summary>
        /// Rebuilds ValueProperties from ValuePropertyProvider and Value, unless the list was set
        /// from outside, in which case only the view is rebuilt. The _skipGenerateValueProperties
        /// flag blocks reentry while ValueProperties is written, and it tells
        /// OnValuePropertiesChanged to keep the provider. A null Value, a null provider or an empty
        /// result all end with the property cleared.
        /// </summary>
        public void GenerateValueProperties()
        {
            if (_skipGenerateValueProperties)
            {
                return;
            }
            // A non-null list that was not generated here came from outside, so it is kept and
            // only the view is refreshed.
            if (!_hasGeneratedValueProperties && ValueProperties != null)
            {
                RegenerateValuePropertiesView();
                return;
            }
            try
            {
                // Must be set before ValueProperties is written, because its change callback runs
                // synchronously and would otherwise set the provider to null.
                _skipGenerateValueProperties = true;
                IEnumerable<IProperty> properties = null;
                IPropertyProvider provider = ValuePropertyProvider;
                if (provider != null)
                {
                    object valueAsObject = Value;
                    if (valueAsObject != null)
                    {
                        properties = provider.PropertiesOf(valueAsObject);
                        if (properties != null && !properties.Any())
                        {
                            // we will set it to null instead of an empty list.
                            properties = null;
                        }
                    }
                }
                if (properties != null)
                {
                    ValueProperties = properties;
                }
                else
                {
                    // ClearValue drops the local value and returns to the registered default of
                    // null. This raises OnValuePropertiesChanged only when a list was set before.
                    ClearValue(ValuePropertiesProperty);
                }
                // Must follow the write, because OnValuePropertiesChanged resets this flag to
                // false while the write runs.
                _hasGeneratedValueProperties = properties != null;
            }
            finally
            {
                // Reset in finally, so an exception from the provider does not block later
                // generation.
                _skipGenerateValueProperties = false;
            }
        }

        #endregion Methods

        #region IWeakEventListener Members

        /// <summary>
        /// Regenerates the list when the provider signals through
        /// PropertyProviderNeedDoPropertiesOfWeakEventManager. Any other manager type throws
        /// InvalidOperationException, so this listener must be registered only with that manager.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyProviderNeedDoPropertiesOfWeakEventManager))
            {
                GenerateValueProperties();
                return true;
            }
            throw new InvalidOperationException(String.Format("No weak event listener defined for weak event manager of {0} type", managerType));
        }

        #endregion

        #region OnApplyTemplate

        /// <summary>
        /// The template must contain an ItemsControl as a direct visual child. Its generator status
        /// tells the focus code when rows exist. StatusChanged is watched only until
        /// ContainersGenerated, when the handler unsubscribes itself.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ItemsControl itemsControl = this.FindDirectVisualChild<ItemsControl>();
            _itemContainerGenerator = itemsControl.ItemContainerGenerator;
            if (_itemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                _itemContainerGenerator.StatusChanged += OnItemContainerGeneratorStatusChanged;
            }
        }
        #endregion OnApplyTemplate

        #region OnValueChanged

        /// <summary>
        /// Regenerates the list for the new Value, then moves the provider's subprovider
        /// registrations from the old value to the new one. Values that do not implement
        /// INotifyPropertyChanged, and providers that do not implement IRegisterWeakEventProvider,
        /// are skipped by RegisterSubprovidersEvents.
        /// </summary>
        protected override void OnValueChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnValueChanged(e);
            GenerateValueProperties();
            IRegisterWeakEventProvider provider = ValuePropertyProvider as IRegisterWeakEventProvider;
            RegisterSubprovidersEvents(e.OldValue as INotifyPropertyChanged, provider, false);
            RegisterSubprovidersEvents(e.NewValue as INotifyPropertyChanged, provider, true);
        }
        #endregion OnValueChanged

        #region OnValuePropertyProviderChanged

        /// <summary>
        /// Switches weak-event listening to the new provider and drops a list generated by the old
        /// provider. It then moves the subprovider registrations for the current Value from the old
        /// provider to the new one and regenerates the list.
        /// </summary>
        protected virtual void OnValuePropertyProviderChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                PropertyProviderNeedDoPropertiesOfWeakEventManager.AddListener(e.NewValue as IPropertyProvider, this);
            }
            if (e.OldValue != null)
            {
                PropertyProviderNeedDoPropertiesOfWeakEventManager.RemoveListener(e.OldValue as IPropertyProvider, this);
            }
            // Only a generated list is cleared, so a list set from outside is kept. The flag stops
            // OnValuePropertiesChanged from setting the newly assigned provider back to null. The
            // _skipGenerateValueProperties check leaves the list alone while
            // GenerateValueProperties is running.
            if (_hasGeneratedValueProperties && !_skipGenerateValueProperties)
            {
                _skipClearValuePropertiesProvider = true;
                ClearValue(ValuePropertiesProperty);
                _skipClearValuePropertiesProvider = false;
            }
            INotifyPropertyChanged value = Value as INotifyPropertyChanged;
            RegisterSubprovidersEvents(value, e.OldValue as IRegisterWeakEventProvider, false);
            RegisterSubprovidersEvents(value, e.NewValue as IRegisterWeakEventProvider, true);

            GenerateValueProperties();
        }

        #endregion OnValuePropertyProviderChanged

        #region OnValuePropertiesChanged

        /// <summary>
        /// Any change marks the list as not generated, and GenerateValueProperties sets the flag
        /// again after its own writes. A change from outside, with neither skip flag set, sets
        /// ValuePropertyProvider to null, so a direct list and a provider never both apply. That
        /// nested provider change sees the flag already false and leaves the new list in place.
        /// </summary>
        protected virtual void OnValuePropertiesChanged(DependencyPropertyChangedEventArgs e)
        {
            _hasGeneratedValueProperties = false;
            if (!_skipGenerateValueProperties && !_skipClearValuePropertiesProvider)
            {
                ValuePropertyProvider = null;
            }
            RegenerateValuePropertiesView();
        }

        #endregion

        #region OnInitialized

        /// <summary>
        /// Calls made before initialization return early in RegenerateValuePropertiesView, so the
        /// first view is built here. This happens only when Value and a non-empty list already
        /// exist.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            RegenerateValuePropertiesView(true);
        }
        #endregion

        #region RegenerateValuePropertiesView

        /// <summary>
        /// Rebuilds ValuePropertiesView from the list, comparer, Value, a settings path for this
        /// control, ShowGroups and UseRowGroups, then sets focus. When no request is pending, the
        /// property focused in the old view is remembered and focused again if the new view
        /// contains it. Otherwise FocusOnLoaded triggers focus on the first or the named property.
        /// </summary>
        private void RegenerateValuePropertiesView(bool onlyIfInitialized = false)
        {
            if (!IsInitialized)
            {
                return;
            }

            object value = Value;
            IEnumerable<IProperty> valueProperties = ValueProperties;

            if (onlyIfInitialized)
            {
                if (value == null || valueProperties.IsNullOrEmpty())
                {
                    return;
                }
            }

            // True only when no request is pending, so a stored request is not overwritten by the
            // current keyboard focus.
            bool setFocusAfterRegetionProperties = _focusedProperty == null;

            if (setFocusAfterRegetionProperties && !ValuePropertiesView.IsNullOrEmpty())
            {
                _focusedProperty = GetFocusedProperty();
            }

            // The path from UserSettings.Helper.GetAbsoluteControlPath identifies this control to
            // CreateView. A null result is handled by the check that follows.
            ValuePropertiesView = Helper.CreateView(valueProperties, 
                                                    ValuePropertiesComparer, value,
                                                    UserSettings.Helper.GetAbsoluteControlPath(this), 
                                                    false, 
                                                    ShowGroups,
                                                    UseRowGroups,
                                                    true);

            if (ValuePropertiesView != null)
            {
                // Contains tests membership in the rebuilt view, so a property the new list no
                // longer holds is not refocused.
                if (setFocusAfterRegetionProperties
                    && _focusedProperty != null && ValuePropertiesView.Contains(_focusedProperty))
                {
                    FocusOnPropertyPresenterWithDelay(_focusedProperty);
                    return;
                }
                if (FocusOnLoaded)
                {
                    FocusOnFirstOrGivenPropertyPresenterWithDelay();
                }
            }
        }
        #endregion

        #region RegisterSubprovidersEvents

        /// <summary>
        /// Registers or unregisters the value with the provider's weak event. A null value or
        /// provider does nothing, which covers values without INotifyPropertyChanged and providers
        /// without IRegisterWeakEventProvider after the callers' casts.
        /// </summary>
        private void RegisterSubprovidersEvents(INotifyPropertyChanged value, IRegisterWeakEventProvider provider, bool register)
        {
            if (value == null || provider == null)
            {
                return;
            }
            if (register)
            {
                provider.RegisterWeakEvent(value);
            }
            else
            {
                provider.UnRegisterWeakEvent(value);
            }
        }
        #endregion RegisterSubprovidersEvents

        #region OnLoaded

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= OnLoaded;
            if (FocusOnLoaded)
            {
                FocusOnFirstOrGivenPropertyPresenterWithDelay();
            }
        }
        #endregion

        #region OnTimerElapsed

        /// <summary>
        /// Runs on a timer thread. It disposes the timer under the shared lock so the retry happens
        /// once, then queues the focus attempt on the dispatcher, because focus has to be set on
        /// the UI thread. _focusedProperty is read here and passed as the argument, so the attempt
        /// uses the request pending at this moment.
        /// </summary>
        private void OnTimerElapsed(object sender, EventArgs e)
        {
            lock (_tmpFirstProperty)
            {
                if (_timer != null)
                {
                    _timer.Elapsed -= OnTimerElapsed;
                    _timer.Dispose();
                }
                _timer = null;
            }
            Dispatcher.BeginInvoke((Action<object>)(prop => FocusOnPropertyPresenter(prop as IProperty)), _focusedProperty);
        }
        #endregion OnTimerElapsed

        #region OnItemContainerGeneratorStatusChanged

        /// <summary>
        /// Once rows exist, any stored focus request is retried and listening stops.
        /// </summary>
        private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            if (_itemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                _itemContainerGenerator.StatusChanged -= OnItemContainerGeneratorStatusChanged;
                if (_focusedProperty != null)
                {
                    FocusOnPropertyPresenterWithDelay(_focusedProperty);
                }
            }
        }
        #endregion OnItemContainerGeneratorStatusChanged

        #region OnValuePropertyProviderChanged

        /// <summary>
        /// Forwards to the instance method. The cast matches because the property is registered on
        /// PropertiesControl.
        /// </summary>
        private static void OnValuePropertyProviderChanged(DependencyObject d,
                                DependencyPropertyChangedEventArgs e)
        {
            (d as PropertiesControl).OnValuePropertyProviderChanged(e);
        }
        #endregion OnValuePropertyProviderChanged

        #region OnValuePropertiesChanged

        private static void OnValuePropertiesChanged(DependencyObject d,
                                DependencyPropertyChangedEventArgs e)
        {
            (d as PropertiesControl).OnValuePropertiesChanged(e);
        }

        #endregion

        #region RegeneratePropertiesViewCallback

        /// <summary>
        /// Shared by ShowGroups and UseRowGroups, both of which feed CreateView.
        /// </summary>
        private static void RegeneratePropertiesViewCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PropertiesControl).RegenerateValuePropertiesView();
        }

        #endregion

        #region OnValuePropertiesComparerChanged

        /// <summary>
        /// The comparer feeds CreateView, so the view is rebuilt with the new ordering.
        /// </summary>
        private static void OnValuePropertiesComparerChanged(DependencyObject d,
                                DependencyPropertyChangedEventArgs e)
        {
            (d as PropertiesControl).RegenerateValuePropertiesView();
        }

        #endregion

        #region ItemTemplateConverter

        /// <summary>
        /// Maps true to the PropertiesControlRowTemplate2 resource and false to
        /// PropertiesControlRowTemplate1, both looked up in the application resources. Input that
        /// is not a bool gives null. Conversion back throws NotSupportedException.
        /// </summary>
        public class ItemTemplateConverter : IValueConverter
        {
            #region Public Static Fields

            /// <summary>
            /// A single shared instance for bindings, since the converter holds no state.
            /// </summary>
            public static readonly ItemTemplateConverter Instance = new ItemTemplateConverter();
            #endregion

            #region Implementation of IValueConverter

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is bool)
                {
                    if ((bool)value)
                    {
                        return System.Windows.Application.Current.FindResource(new ComponentResourceKey(typeof(PropertiesControl), "PropertiesControlRowTemplate2"));
                    }
                    return System.Windows.Application.Current.FindResource(new ComponentResourceKey(typeof(PropertiesControl), "PropertiesControlRowTemplate1"));
                }
                return null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
            #endregion
        }
        #endregion ItemTemplateConverter

        #region ItemDataTemplateSelector



        /// <summary>
        /// Picks the horizontal or vertical property template from the application resources, based
        /// on the owning control's UseRowGroups and each item's row-group metadata.
        /// </summary>
        public class ItemDataTemplateSelector : DataTemplateSelector
        {
            #region Public Static Fields

            public static object PropertyHorizontalTemplateKey = new ComponentResourceKey(typeof(PropertiesControl), "PropertyHorizontalTemplate");
            public static object PropertyVerticalTemplateKey = new ComponentResourceKey(typeof(PropertiesControl), "PropertyVerticalTemplate");
            #endregion

            #region Data members

            private PropertiesControl _propertiesControl;

            #endregion

            #region Public Constructors

            public ItemDataTemplateSelector(PropertiesControl propertiesControl)
            {
                ValidationHelper.ValidateNonNullArgument(propertiesControl, "propertiesControl");
                _propertiesControl = propertiesControl;
            }

            #endregion

            #region Overrides of DataTemplateSelector

            /// <summary>
            /// The horizontal template is used unless UseRowGroups is on and the item's metadata
            /// has a RowGroup entry. The short-circuit means metadata is read only when row groups
            /// are on.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (!_propertiesControl.UseRowGroups
                    || Metadata.RowGroup[(item as IProperty).Metadata] == null)
                {
                    return Application.Current.FindResource(PropertyHorizontalTemplateKey) as DataTemplate;
                }
                return Application.Current.FindResource(PropertyVerticalTemplateKey) as DataTemplate;
            }
            #endregion
        }
        #endregion ItemDataTemplateSelector

        #region SeparatorVisibilityConverter

        /// <summary>
        /// Takes the row item as values[0] and the PropertiesControl as values[1]. Missing inputs
        /// give Visible, and a non-Visible HorizontalSeparatorVisibility is returned for every row.
        /// Otherwise only the last item is collapsed, and only when ShowLastSeparator is false and
        /// the view is a ListCollectionView. Example: with three items and ShowLastSeparator false,
        /// index 2 gets Collapsed while indexes 0 and 1 stay Visible.
        /// </summary>
        public class SeparatorVisibilityConverter : IMultiValueConverter
        {
            #region Public Static Fields

            public static readonly SeparatorVisibilityConverter Instance = new SeparatorVisibilityConverter();
            #endregion

            #region Implementation of IValueConverter

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values.Length < 2)
                {
                    return Visibility.Visible;
                }
                object value = values[0];
                PropertiesControl propertiesControl = values[1] as PropertiesControl;
                if (value.IsNull() || propertiesControl.IsNull())
                {
                    return Visibility.Visible;
                }
                if (propertiesControl.HorizontalSeparatorVisibility != Visibility.Visible)
                {
                    return propertiesControl.HorizontalSeparatorVisibility;
                }
                if (propertiesControl.ShowLastSeparator)
                {
                    return Visibility.Visible;
                }

                ListCollectionView view = propertiesControl.ValuePropertiesView as ListCollectionView;
                if (view == null)
                {
                    return Visibility.Visible;
                }
                int count = view.Count;
                // A reference comparison against the view's last item decides the collapse.
                if (view.GetItemAt(count - 1) == value)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
            #endregion
        }
        #endregion SeparatorVisibilityConverter
        #region Data members

        /// <summary>
        /// True while ValueProperties holds a list produced by GenerateValueProperties, as opposed
        /// to one set from outside. It decides whether a provider change may clear the list.
        /// </summary>
        private bool _hasGeneratedValueProperties;
        /// <summary>
        /// Reentry guard while GenerateValueProperties writes ValueProperties. It also marks those
        /// writes as internal, so the provider is kept.
        /// </summary>
        private bool _skipGenerateValueProperties;
        /// <summary>
        /// Set while OnValuePropertyProviderChanged clears a generated list, so
        /// OnValuePropertiesChanged does not set the new provider to null.
        /// </summary>
        private bool _skipClearValuePropertiesProvider;
        /// <summary>
        /// Taken from the template's ItemsControl. Focus requests are only stored until it exists
        /// and has started generating containers.
        /// </summary>
        private ItemContainerGenerator _itemContainerGenerator;
        /// <summary>
        /// Pending focus target, set by each request and cleared on a successful focus.
        /// RegenerateValuePropertiesView also fills it from keyboard focus.
        /// </summary>
        private IProperty _focusedProperty;
        /// <summary>
        /// Retry timer for a failed focus attempt. It is read and replaced only under the lock on
        /// _tmpFirstProperty.
        /// </summary>
        private System.Timers.Timer _timer;
        /// <summary>
        /// Static sentinel meaning the first property in the view. It is also the lock object, so
        /// timer handling is serialized across all instances.
        /// </summary>
        private static IProperty _tmpFirstProperty = new EmptyProperty();

        #endregion
    }
}
