/*
 * Wraps a List<T>. Each change updates the inner list, then starts or stops passing on the changes
 * of the affected items through RegisterSubChange, then raises CollectionChanged through the
 * virtual OnItemsChanged, and then a property change. NotifyChangeListWithCurrent overrides
 * OnItemsChanged to shift its current index before the events go out. Cloning, serializing and the
 * nested Activators rebuild the items through AddInternal, which registers items but raises
 * nothing.
 */
using System.Collections;
using System.Collections.Specialized;
using LorsaRa.Common.Events;
using LorsaRa.Common.XML;

namespace LorsaRa.Common.Collections
{
    /// <summary>
    /// A list that reports its changes as collection changes and as property changes: "Count",
    /// "Item[Int32]" with an <see cref="IndexedItemsChangedEventArgs{TIndex}"/> for a replaced item,
    /// and "Item[Int32].Property" for a change of an item that reports changes itself.
    /// </summary>
    public class NotifyChangeList<T> : NotifyPropertyChange, IList<T>, IList, IReadOnlyList<T>, INotifyCollectionChanged, ISerializable
    {
        /// <summary>
        /// Not readonly because DoClone gives the clone its own list here.
        /// </summary>
        private List<T> _items;

        /// <summary>
        /// A list; with <paramref name="notifyItemsSubchanges"/>, changes of items that report
        /// changes are passed on as "Item[Int32].Property"; with <paramref name="autoRemoveDestroyedItems"/>,
        /// setting an item to null removes it instead of keeping a null entry.
        /// </summary>
        public NotifyChangeList(bool notifyItemsSubchanges = true, bool autoRemoveDestroyedItems = false)
            : this(0, notifyItemsSubchanges, autoRemoveDestroyedItems)
        {
        }

        /// <summary>
        /// The other constructors chain here. Capacity only presizes the inner list.
        /// </summary>
        public NotifyChangeList(int capacity, bool notifyItemsSubchanges = true, bool autoRemoveDestroyedItems = false)
        {
            _items = new List<T>(capacity);
            DontNotifyItemsSubchanges = !notifyItemsSubchanges;
            AutoRemoveDestroyedItems = autoRemoveDestroyedItems;
        }

        /// <summary>
        /// Null items gives an empty list. Items are added through AddInternal, so nothing is
        /// raised and nulls are kept even when AutoRemoveDestroyedItems is set.
        /// </summary>
        public NotifyChangeList(IEnumerable<T> items, bool notifyItemsSubchanges = true, bool autoRemoveDestroyedItems = false)
            : this(0, notifyItemsSubchanges, autoRemoveDestroyedItems)
        {
            if (items != null)
            {
                foreach (T item in items)
                {
                    AddInternal(_items.Count, item);
                }
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>True when an item set to null is removed.</summary>
        public bool AutoRemoveDestroyedItems { get; }

        /// <summary>True when changes of the items are not passed on.</summary>
        public bool DontNotifyItemsSubchanges { get; }

        /// <summary>
        /// true starts passing on an item's changes and false stops it. Does nothing when the list
        /// does not pass them on.
        /// </summary>
        private void RegisterItem(bool register, T item)
        {
            if (!DontNotifyItemsSubchanges)
            {
                RegisterSubChange(register, item, "Item[Int32]");
            }
        }

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => _items[index];
            set
            {
                // A null set with AutoRemoveDestroyedItems removes the entry, so listeners see
                // Remove, not Replace.
                if (value is null && AutoRemoveDestroyedItems)
                {
                    RemoveAt(index);
                    return;
                }
                T oldItem = _items[index];
                // Setting an equal item raises nothing.
                if (EqualityComparer<T>.Default.Equals(oldItem, value))
                {
                    return;
                }
                // The old item is released before the new one is registered, so setting the same
                // object at another index still leaves it registered.
                RegisterItem(false, oldItem);
                _items[index] = value;
                RegisterItem(true, value);
                // The collection event is raised first, then the indexed property change with the
                // new and old items.
                OnItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
                OnPropertyChanged(new IndexedItemsChangedEventArgs<int>(index, value, oldItem));
            }
        }

        /// <summary>
        /// Always appends, at index Count.
        /// </summary>
        public void Add(T item) => Insert(_items.Count, item);

        public void Insert(int index, T item)
        {
            // A null is dropped without any event when AutoRemoveDestroyedItems is set.
            if (item is null && AutoRemoveDestroyedItems)
            {
                return;
            }
            AddInternal(index, item);
            OnItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            // The Count change reports new and old values. For example, 3 and 2 after adding a
            // third item.
            OnPropertyChanged(nameof(Count), _items.Count, _items.Count - 1);
        }

        private void AddInternal(int index, T item)
        {
            _items.Insert(index, item);
            RegisterItem(true, item);
        }

        public bool Remove(T item)
        {
            // Only the first equal item is removed.
            int index = _items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            T item = _items[index];
            _items.RemoveAt(index);
            // Duplicates stay registered while a copy remains. Removing index 0 from [a, b, a]
            // keeps a registered.
            if (!_items.Contains(item))
            {
                RegisterItem(false, item);
            }
            OnItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            // The old count is the new count plus one.
            OnPropertyChanged(nameof(Count), _items.Count, _items.Count + 1);
        }

        /// <summary>Moves the item at <paramref name="oldIndex"/> to <paramref name="newIndex"/>.</summary>
        public void Move(int oldIndex, int newIndex)
        {
            // Moving an item to its own index raises nothing.
            if (oldIndex == newIndex)
            {
                return;
            }
            T item = _items[oldIndex];
            // newIndex counts after the removal. In [a, b, c], Move(0, 2) gives [b, c, a].
            _items.RemoveAt(oldIndex);
            _items.Insert(newIndex, item);
            // Membership does not change, so no item is registered or released. Count stays the
            // same, so only "Item[Int32]" is reported.
            OnItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex));
            OnPropertyChanged("Item[Int32]");
        }

        public void Clear()
        {
            // Clearing an empty list raises nothing.
            if (_items.Count == 0)
            {
                return;
            }
            int oldCount = _items.Count;
            foreach (T item in _items)
            {
                // Every item is released first, because the Reset event carries no items to tell
                // listeners what went.
                RegisterItem(false, item);
            }
            _items.Clear();
            // Listeners must rebuild on Reset, as the synchronizer in this document does.
            OnItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged(nameof(Count), 0, oldCount);
        }

        public bool Contains(T item) => _items.Contains(item);

        public int IndexOf(T item) => _items.IndexOf(item);

        /// <summary>Index of the first item that <paramref name="predicate"/> accepts, or -1.</summary>
        public int IndexOf(Func<T, bool> predicate) => _items.FindIndex(i => predicate(i));

        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Raises <see cref="CollectionChanged"/>.</summary>
        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Only the collection event is suppressed here. Property changes go through the base
            // class.
            if (!SuppressingChangeNotifications)
            {
                CollectionChanged?.Invoke(this, e);
            }
        }

        /// <summary>
        /// The clone keeps none of the original's CollectionChanged handlers. It gets its own list
        /// of items cloned with the same context, registered without events.
        /// </summary>
        protected override object DoClone(object context)
        {
            var clone = (NotifyChangeList<T>)base.DoClone(context);
            clone.CollectionChanged = null;
            clone._items = new List<T>(_items.Count);
            foreach (T item in _items)
            {
                clone.AddInternal(clone._items.Count, Common.Helper.CloneWithContext(item, context));
            }
            return clone;
        }

        public virtual void Serialize(ISerializationData data)
        {
            // Only the items are written. The flags are not, so a list read back through the
            // Activator always passes on item changes and never auto-removes nulls.
            data.AddArray(_items.ToArray(), "Items");
        }

        #region IList

        bool IList.IsFixedSize => false;

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;

        object IList.this[int index]
        {
            get => this[index];
            // A value of another type fails at the cast.
            set => this[index] = (T)value;
        }

        int IList.Add(object value)
        {
            Add((T)value);
            // Add always appends, so the new index is Count - 1.
            return _items.Count - 1;
        }

        /// <summary>
        /// A value that is not a T, null included, is reported as absent.
        /// </summary>
        bool IList.Contains(object value) => value is T t && Contains(t);

        /// <summary>
        /// A value that is not a T gives -1 instead of throwing.
        /// </summary>
        int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;

        void IList.Insert(int index, object value) => Insert(index, (T)value);

        /// <summary>
        /// A value that is not a T is ignored.
        /// </summary>
        void IList.Remove(object value)
        {
            if (value is T t)
            {
                Remove(t);
            }
        }

        /// <summary>
        /// Copies straight from the inner list.
        /// </summary>
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);

        #endregion

        /// <summary>Builds a <see cref="NotifyChangeList{T}"/> back.</summary>
        public class Activator : IObjectActivator
        {
            /// <summary>
            /// The list is created empty first and filled in a second step.
            /// </summary>
            public bool CanFillProperties => true;

            /// <summary>
            /// Creates an empty list with the default flags.
            /// </summary>
            public virtual object CreateObject(IDeserializationData data) => new NotifyChangeList<T>();

            public virtual void FillProperties(IDeserializationData data, object item)
            {
                var list = (NotifyChangeList<T>)item;
                // A missing "Items" value gives an empty list. Items are added without events.
                foreach (T element in data.GetPropertyValue<T[]>("Items", Array.Empty<T>()))
                {
                    list.AddInternal(list._items.Count, element);
                }
            }
        }
    }

    /// <summary>
    /// A <see cref="NotifyChangeList{T}"/> with a current item, reported as "Current" and
    /// "CurrentIndex" with old and new values.
    /// </summary>
    public class NotifyChangeListWithCurrent<T> : NotifyChangeList<T>
    {
        /// <summary>
        /// -1 means there is no current item.
        /// </summary>
        private int _currentIndex = -1;

        public NotifyChangeListWithCurrent(bool notifyItemsSubchanges = true, bool autoRemoveDestroyedItems = false)
            : base(notifyItemsSubchanges, autoRemoveDestroyedItems)
        {
        }

        public NotifyChangeListWithCurrent(IEnumerable<T> items, bool notifyItemsSubchanges = true, bool autoRemoveDestroyedItems = false)
            : base(items, notifyItemsSubchanges, autoRemoveDestroyedItems)
        {
        }

        /// <summary>Index of the current item, or -1.</summary>
        public int CurrentIndex
        {
            get => _currentIndex;
            set
            {
                // Valid range is -1 to Count - 1, so an empty list accepts only -1.
                if (value < -1 || value >= Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
                // Raises events only when the index actually changes.
                SetCurrentIndex(value);
            }
        }

        /// <summary>The current item; setting an item that is not in the list throws.</summary>
        public T Current
        {
            // Returns default when there is no current item.
            get => _currentIndex >= 0 && _currentIndex < Count ? this[_currentIndex] : default;
            set
            {
                // Null clears the current item. With duplicates, the first occurrence becomes
                // current.
                int index = value is null ? -1 : IndexOf(value);
                if (index < 0 && value is not null)
                {
                    throw new ArgumentException("The item is not in the list.", nameof(value));
                }
                SetCurrentIndex(index);
            }
        }

        private void SetCurrentIndex(int index)
        {
            if (index == _currentIndex)
            {
                return;
            }
            // The old item is read before the index changes, so the Current event can report it.
            T oldCurrent = Current;
            int oldIndex = _currentIndex;
            _currentIndex = index;
            // CurrentIndex is reported before Current.
            OnPropertyChanged(nameof(CurrentIndex), index, oldIndex);
            OnPropertyChanged(nameof(Current), Current, oldCurrent);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // An insert at or before the current item shifts the index without an event.
                    // For example, current 2 and an insert at 1 give 3.
                    if (_currentIndex >= e.NewStartingIndex && _currentIndex >= 0)
                    {
                        _currentIndex++;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Listeners first see the removal. The index is then set to -1 so
                    // SetCurrentIndex cannot skip an unchanged number, and the events report -1
                    // and default as old values. In [a, b, c] with current 2, removing index 2
                    // makes b current at index 1.
                    if (_currentIndex == e.OldStartingIndex)
                    {
                        base.OnItemsChanged(e);
                        _currentIndex = -1;
                        SetCurrentIndex(Count == 0 ? -1 : System.Math.Min(e.OldStartingIndex, Count - 1));
                        return;
                    }
                    // A removal before the current item shifts the index left without an event.
                    if (_currentIndex > e.OldStartingIndex)
                    {
                        _currentIndex--;
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    // A moved current item follows to its new index. Otherwise the index is
                    // adjusted as for a removal and then an insert. In [a, b, c, d] with current
                    // 2, Move(0, 3) leaves c current at index 1.
                    if (_currentIndex == e.OldStartingIndex)
                    {
                        _currentIndex = e.NewStartingIndex;
                    }
                    else
                    {
                        if (_currentIndex > e.OldStartingIndex)
                        {
                            _currentIndex--;
                        }
                        if (_currentIndex >= e.NewStartingIndex)
                        {
                            _currentIndex++;
                        }
                    }
                    break;
                // The collection event goes out first, then the current item is cleared with its
                // own events.
                case NotifyCollectionChangedAction.Reset:
                    base.OnItemsChanged(e);
                    SetCurrentIndex(-1);
                    return;
            }
            // Add, Move and Replace reach the base after the index was adjusted. A Replace leaves
            // the index as it was.
            base.OnItemsChanged(e);
        }

        public override void Serialize(ISerializationData data)
        {
            base.Serialize(data);
            // Written after the items, under "CurrentIndex".
            data.AddValueType(_currentIndex, "CurrentIndex");
        }

        /// <summary>Builds a <see cref="NotifyChangeListWithCurrent{T}"/> back.</summary>
        public new class Activator : NotifyChangeList<T>.Activator
        {
            /// <summary>
            /// Creates an empty list for FillProperties to fill.
            /// </summary>
            public override object CreateObject(IDeserializationData data) => new NotifyChangeListWithCurrent<T>();

            public override void FillProperties(IDeserializationData data, object item)
            {
                base.FillProperties(data, item);
                var list = (NotifyChangeListWithCurrent<T>)item;
                int index = data.GetPropertyValue("CurrentIndex", -1);
                // Set directly, without events. A stored index out of range, such as 5 with 3
                // items, becomes -1.
                list._currentIndex = index >= -1 && index < list.Count ? index : -1;
            }
        }
    }
}
