/*
 * Builds a tab control's tabs from TabItemsSource instead of ItemsSource, placing one TabItem per
 * source item straight into Items so each tab keeps its own content. Setting either source clears
 * the other, and _skipItemsSourceChanged stops that clearing while TabItemsSource itself nulls
 * ItemsSource. After a full rebuild, a weak CollectionChanged listener replays each change onto
 * Items by position, so tab indexes must mirror source indexes. Each generated tab takes its
 * header from ItemTemplate or ItemTemplateSelector and its content from a ContentPresenter bound
 * to TabContentTemplate and TabContentTemplateSelector.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LorsaRa.UI.WPF
{
    public class TabControlEx : TabControl, IWeakEventListener
    {
        public static readonly DependencyProperty TabItemsSourceProperty;
        public static readonly DependencyProperty TabContentTemplateProperty;
        public static readonly DependencyProperty TabContentTemplateSelectorProperty;

        /// <summary>
        /// True only while OnTabItemsSourceChanged nulls ItemsSource, so that CoerceItemsSource and
        /// OnItemsSourceChanged don't clear the TabItemsSource being set.
        /// </summary>
        private bool _skipItemsSourceChanged;

        static TabControlEx()
        {
            TabItemsSourceProperty = DependencyProperty.Register("TabItemsSource", typeof(IEnumerable), typeof(TabControlEx),
                new PropertyMetadata(OnTabItemsSourceChanged));

            ItemsSourceProperty.OverrideMetadata(typeof(TabControlEx), new FrameworkPropertyMetadata(null, null, CoerceItemsSource));

            TabContentTemplateProperty = DependencyProperty.Register("TabContentTemplate", typeof(DataTemplate), typeof(TabControlEx));
            TabContentTemplateSelectorProperty = DependencyProperty.Register("TabContentTemplateSelector", typeof(DataTemplateSelector), typeof(TabControlEx));
        }

        public IEnumerable TabItemsSource
        {
            get { return (IEnumerable)GetValue(TabItemsSourceProperty); }
            set { SetValue(TabItemsSourceProperty, value); }
        }

        public DataTemplate TabContentTemplate
        {
            get { return (DataTemplate)GetValue(TabContentTemplateProperty); }
            set { SetValue(TabContentTemplateProperty, value); }
        }

        public DataTemplateSelector TabContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(TabContentTemplateSelectorProperty); }
            set { SetValue(TabContentTemplateSelectorProperty, value); }
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only collection-change events are expected, since the only listener this class adds
            // goes through CollectionChangedEventManager; returning true reports the event as
            // handled.
            if (managerType == typeof(CollectionChangedEventManager))
            {
                OnTabItemsSourceChanged(sender, e as NotifyCollectionChangedEventArgs);
                return true;
            }
            else
            {
                throw new InvalidOperationException(
                    string.Format(
                        "No weak event listener defined for weak event manager of {0} type",
                        managerType
                    )
                );
            }
        }

        private static object CoerceItemsSource(DependencyObject d, object value)
        {
            var control = (TabControlEx)d;
            // Tabs built from TabItemsSource must leave Items before the base class takes the new source.
            if (value != null && !control._skipItemsSourceChanged)
            {
                control.TabItemsSource = null;
            }
            // A null value passes through unchanged here; OnItemsSourceChanged still clears
            // TabItemsSource when ItemsSource actually changes to null outside the handoff.
            return value;
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            // Outside the handoff, any change of ItemsSource, including to null, drops
            // TabItemsSource and its tabs.
            if (!_skipItemsSourceChanged)
            {
                TabItemsSource = null;
            }
        }

        protected virtual void SynchronizeTabItems(IEnumerable items, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Tabs are inserted at the source's indexes; e.g. two items added at index 3
                    // become tabs 3 and 4.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        var item = e.NewItems[i];
                        var tabItem = CreateTabItem(item);
                        Setup(tabItem, item, true);
                        Items.Insert(e.NewStartingIndex + i, tabItem);
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    // Passes Items with the source's old and new starting indexes, which relies on
                    // both lists holding the same positions.
                    LorsaRa.Common.Collections.Helper.Move(Items, e.OldStartingIndex, e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Runs from the last removed item back to the first so that the indexes still
                    // to be removed don't shift; e.g. three items from index 2 remove tabs 4, 3
                    // and 2.
                    for (int i = e.OldItems.Count - 1; i >= 0; i--)
                    {
                        int index = e.OldStartingIndex + i;
                        var tabItem = Items[index] as TabItem;
                        Setup(tabItem, null, false);
                        Items.RemoveAt(index);

                        // Select first available tab item after remove the selected one
                        if (SelectedIndex < 0 && Items.Count > 0)
                        {
                            SelectedIndex = 0;
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // Existing tabs are reused: each old item's tab is found by its DataContext
                    // and set up again with the new item at the same position.
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        var item = e.OldItems[i];
                        int index = IndexOfTabItem(item);
                        var tabItem = Items[index] as TabItem;
                        Setup(tabItem, e.NewItems[i], true);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Every tab is torn down before Items is emptied, then one tab per item in the
                    // current source is built in enumeration order.
                    foreach (TabItem item in Items)
                    {
                        Setup(item, null, false);
                    }
                    Items.Clear();
                    foreach (var item in items)
                    {
                        var tabItem = CreateTabItem(item);
                        Setup(tabItem, item, true);
                        Items.Add(tabItem);
                    }
                    break;
            }
        }

        protected int IndexOfTabItem(object item)
        {
            if (Items != null)
            {
                // Scans from the end, so with duplicate source items the last matching tab wins.
                // TabItems are matched by identity, other items by reference equality with the
                // tab's DataContext, and -1 means no match.
                for (int i = Items.Count - 1; i >= 0; i--)
                {
                    var tabItem = Items[i] as TabItem;

                    if (tabItem != null)
                    {
                        if (item is TabItem)
                        {
                            if (item == tabItem)
                            {
                                return i;
                            }
                        }
                        else if (item == tabItem.DataContext)
                        {
                            return i;
                        }
                    }
                }
            }

            return -1;
        }

        protected virtual TabItem CreateTabItem(object item)
        {
            // A TabItem in the source becomes the tab itself; any other item gets a new TabItem.
            if (!(item is TabItem))
                return new TabItem();
            else
                return item as TabItem;
        }

        protected void Setup(TabItem tabItem, object item, bool prepare)
        {
            if (prepare)
            {
                // A TabItem used as its own tab keeps its DataContext rather than pointing at
                // itself.
                if (item != tabItem)
                    tabItem.DataContext = item;

                // ItemContainerStyle wins over ItemContainerStyleSelector; with neither, the tab's
                // style is set to null.
                var itemContainerStyle = ItemContainerStyle ?? ItemContainerStyleSelector?.SelectStyle(item, tabItem);
                tabItem.Style = itemContainerStyle;

                // A TabItem from the source keeps its own header and content.
                if (item == tabItem)
                    return;

                bool headerTemplateApplied = false;

                // ItemTemplate takes precedence over ItemTemplateSelector, and only one of them is
                // applied.
                var headerTemplate = this.ItemTemplate;
                if (headerTemplate != null)
                {
                    tabItem.HeaderTemplate = headerTemplate;
                    headerTemplateApplied = true;
                }
                else
                {
                    var headerTemplateSelector = ItemTemplateSelector;
                    if (headerTemplateSelector != null)
                    {
                        tabItem.HeaderTemplateSelector = headerTemplateSelector;
                        headerTemplateApplied = true;
                    }
                }

                if (headerTemplateApplied)
                {
                    // An empty Binding makes the Header the tab's DataContext, that is the source
                    // item, so the chosen header template renders that item; without a template
                    // the Header is left unset.
                    tabItem.SetBinding(HeaderedContentControl.HeaderProperty, new Binding());
                }

                // Initialize the content presenter
                var contentPresenter = new ContentPresenter();
                // The presenter inherits the tab's DataContext, so this binds its Content to the
                // source item.
                contentPresenter.SetBinding(ContentPresenter.ContentProperty, new Binding());

                // Bound to TabControlEx.TabContentTemplate
                var binding = new Binding("TabContentTemplate");
                // With this control as the source, a later change to TabContentTemplate reaches
                // every tab already built.
                binding.Source = this;
                contentPresenter.SetBinding(ContentPresenter.ContentTemplateProperty, binding);

                // Bound to TabControlEx.TabContentTemplateSelector
                binding = new Binding("TabContentTemplateSelector");
                binding.Source = this;
                contentPresenter.SetBinding(ContentPresenter.ContentTemplateSelectorProperty, binding);

                tabItem.Content = contentPresenter;
            }
            else
            {
                // With prepare false the tab is torn down, and the item argument is ignored.
                DisposeTabItem(tabItem);
            }
        }

        protected virtual void DisposeTabItem(TabItem tabItem)
        {
            // The tab's bindings, such as the Header binding from Setup, are cleared first so that
            // Header, DataContext and Style reset to plain values. This also runs for TabItems
            // taken from the source as their own tabs, clearing their Header and Content too.
            BindingOperations.ClearAllBindings(tabItem);

            tabItem.DataContext = null;
            tabItem.Style = null;

            if (tabItem.Content is ContentPresenter contentPresenter)
            {
                // The presenter's bindings are cleared as well, so it stops tracking this
                // control's templates.
                BindingOperations.ClearAllBindings(contentPresenter);

                contentPresenter.ContentTemplate = null;
                contentPresenter.Content = null;
            }

            tabItem.Content = null;

            tabItem.Header = null;
            tabItem.HeaderTemplate = null;
        }

        private void OnTabItemsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SynchronizeTabItems(sender as IEnumerable, e);
        }

        private static void OnTabItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TabControlEx;

            // The old collection's tabs are unhooked and removed from the end backwards before the
            // new source is built.
            if (e.OldValue != null)
            {
                if (e.OldValue is INotifyCollectionChanged notifyCollectionChanged)
                {
                    CollectionChangedEventManager.RemoveListener(notifyCollectionChanged, control);
                }

                if (control.Items != null)
                {
                    for (int i = control.Items.Count - 1; i >= 0; i--)
                    {
                        var tabItem = control.Items[i] as TabItem;
                        control.DisposeTabItem(tabItem);
                        control.Items.RemoveAt(i);
                    }
                }
            }

            if (e.NewValue != null)
            {
                try
                {
                    // Nulling ItemsSource under the flag keeps its callbacks from clearing the
                    // TabItemsSource being set; the finally resets the flag even if that
                    // assignment throws.
                    control._skipItemsSourceChanged = true;
                    control.ItemsSource = null;
                }
                finally
                {
                    control._skipItemsSourceChanged = false;
                }

                // A synthetic Reset builds all tabs from the new collection before listening
                // starts, so later events apply to a populated Items.
                control.SynchronizeTabItems(e.NewValue as IEnumerable, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

                if (e.NewValue is INotifyCollectionChanged notifyCollectionChanged)
                {
                    // The weak listener lets the collection be observed without its event keeping
                    // this control alive.
                    CollectionChangedEventManager.AddListener(notifyCollectionChanged, control);
                }
            }
        }
    }
}
