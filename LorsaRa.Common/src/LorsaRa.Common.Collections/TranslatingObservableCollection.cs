/*
 * Keeps a list of translated items in step with a source enumerable. Each source item becomes one
 * item through the subclass's TranslateItem. When the source raises collection-change events, the
 * matching insert, remove, replace or move is repeated here, so listeners get fine-grained
 * notifications. SetItems moves the event subscription from the old source to the new one and can
 * rebuild everything through Refresh, which posts a single Reset. Any change that cannot be mapped
 * index by index falls back to that full Refresh.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace LorsaRa.Common.Collections
{
    /// <summary>
    /// An observable collection that holds one translated item for each item of a source
    /// (<see cref="Items"/>) and follows the source's change notifications.
    /// </summary>
    public abstract class TranslatingObservableCollection<TSource, TItem> : ObservableCollection<TItem>
    {
        private IEnumerable _items;

        /// <param name="items">The source; null for none yet.</param>
        /// <param name="populate">False when the subclass calls <see cref="Refresh"/> itself once it is set up.</param>
        protected TranslatingObservableCollection(IEnumerable items, bool populate = true)
        {
            SetItems(items, populate);
        }

        /// <summary>The source items; setting it translates them anew.</summary>
        public new IEnumerable Items
        {
            get => _items;
            set => SetItems(value, true);
        }

        /// <summary>The item shown for <paramref name="item"/> of the source.</summary>
        public abstract TItem TranslateItem(TSource item);

        /// <summary>Translates all source items anew.</summary>
        public void Refresh()
        {
            // Translating into a temporary list first means a throwing TranslateItem, or a source
            // item that is not a TSource and fails the cast, leaves the current contents
            // untouched.
            var translated = new List<TItem>();
            if (_items != null)
            {
                foreach (object item in _items)
                {
                    translated.Add(TranslateItem((TSource)item));
                }
            }
            CheckReentrancy();
            // Writing to the inner list skips per-item notifications, so a rebuild of any size
            // raises only the three events below.
            base.Items.Clear();
            foreach (var item in translated)
            {
                base.Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void SetItems(IEnumerable items, bool populate)
        {
            // Unsubscribing before replacing the source stops changes to a source that is no
            // longer shown from reaching this collection.
            if (_items is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= OnItemsCollectionChanged;
            }
            _items = items;
            if (_items is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += OnItemsCollectionChanged;
            }
            if (populate)
            {
                Refresh();
            }
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Items are inserted at consecutive positions: two new items at index 3 land at 3
                // and 4. A negative index means the position is unknown and takes the default
                // branch.
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        Insert(e.NewStartingIndex + i, TranslateItem((TSource)e.NewItems[i]));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                    // The same index is removed repeatedly because each RemoveAt shifts later
                    // items down: two old items at index 3 mean removing index 3 twice.
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        RemoveAt(e.OldStartingIndex);
                    }
                    break;
                // Only single-item replaces and moves are mapped; multi-item ones rebuild through
                // Refresh.
                case NotifyCollectionChangedAction.Replace when e.NewStartingIndex >= 0 && e.NewItems.Count == 1:
                    this[e.NewStartingIndex] = TranslateItem((TSource)e.NewItems[0]);
                    break;
                case NotifyCollectionChangedAction.Move when e.OldStartingIndex >= 0 && e.NewItems.Count == 1:
                    Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                // Reset, and any case not matched above, rebuilds the whole list from the source.
                default:
                    Refresh();
                    break;
            }
        }
    }
}
