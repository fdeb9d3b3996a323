using LorsaRa.Common;
using LorsaRa.Common.Conditions;
using LorsaRa.Common.Events;

namespace LorsaRa.Data
{
    /// <summary>
    /// Loads the items of a data source that satisfy a condition, sorted by a comparer, on a
    /// background task, and publishes them on the main thread. While <see cref="AutoLoadItems"/> is
    /// set, a change of the source, the condition, the comparer or of anything inside the condition
    /// reloads the items, <see cref="ConditionChangeDelay"/> milliseconds after the last change.
    /// </summary>
    /// <typeparam name="TSource">Type of the queried items.</typeparam>
    /// <typeparam name="TItem">Type of the published items; queried items of other types are left out.</typeparam>
    public class DataSourceFilter<TSource, TItem> : NotifyPropertyChange
    {
        #region Fields

        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly TaskScheduler _mainThreadTaskScheduler;
        private readonly object _lock = new object();
        private IDataSource _dataSource;
        private ICondition<TSource> _condition;
        private IComparer<TItem> _comparer;
        private bool _autoLoadItems;
        private IList<TItem> _items;
        private bool _isLoadingItems;
        private CancellationTokenSource _cancellation;
        private Task _loadTask;
        private Timer _delayTimer;
        private int _loadNumber;
        private int _delayNumber;

        #endregion

        #region Constructors

        /// <summary>
        /// Loads on the thread pool and publishes through the current synchronization context, or
        /// on the thread pool when there is none.
        /// </summary>
        public DataSourceFilter()
            : this(TaskScheduler.Default, SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default)
        {
        }

        public DataSourceFilter(TaskScheduler backgroundTaskScheduler, TaskScheduler mainThreadTaskScheduler)
        {
            _backgroundTaskScheduler = backgroundTaskScheduler ?? TaskScheduler.Default;
            _mainThreadTaskScheduler = mainThreadTaskScheduler ?? TaskScheduler.Default;
        }

        #endregion

        #region Properties

        public IDataSource DataSource
        {
            get => _dataSource;
            set => SetValue(nameof(DataSource), !ReferenceEquals(_dataSource, value), value, ref _dataSource, false);
        }

        /// <summary>
        /// The items kept; null keeps every item. Changes inside it are passed on as
        /// "Condition.Property".
        /// </summary>
        public ICondition<TSource> Condition
        {
            get => _condition;
            set => SetValue(nameof(Condition), !ReferenceEquals(_condition, value), value, ref _condition, true);
        }

        /// <summary>
        /// The order of the items; null keeps the order of the source.
        /// </summary>
        public IComparer<TItem> Comparer
        {
            get => _comparer;
            set => SetValue(nameof(Comparer), !ReferenceEquals(_comparer, value), value, ref _comparer, false);
        }

        public bool AutoLoadItems
        {
            get => _autoLoadItems;
            set => SetValue(nameof(AutoLoadItems), _autoLoadItems != value, value, ref _autoLoadItems, false);
        }

        /// <summary>
        /// Milliseconds between the last change and the reload it causes; 0 reloads at once.
        /// </summary>
        public int ConditionChangeDelay { get; set; }

        /// <summary>
        /// Called with the name of each change inside the condition ("Condition.Property"); a
        /// change for which it returns true does not reload the items.
        /// </summary>
        public Func<string, bool> SkipConditionChangePredicate { get; set; }

        /// <summary>
        /// The last loaded items, or null before the first load.
        /// </summary>
        public IList<TItem> Items
        {
            get => _items;
            private set => SetValue(nameof(Items), !ReferenceEquals(_items, value), value, ref _items, false);
        }

        public bool IsLoadingItems
        {
            get => _isLoadingItems;
            private set => SetValue(nameof(IsLoadingItems), _isLoadingItems != value, value, ref _isLoadingItems, false);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts loading the items, cancelling a load that is still running. When it ends,
        /// <see cref="Items"/> is set and then <see cref="IsLoadingItems"/> turns false.
        /// </summary>
        public void LoadItems()
        {
            IDataSource dataSource = DataSource;
            ICondition<TSource> condition = Condition;
            IComparer<TItem> comparer = Comparer;
            CancellationTokenSource cancellation = new CancellationTokenSource();
            int loadNumber;

            lock (_lock)
            {
                _cancellation?.Cancel();
                _cancellation = cancellation;
                loadNumber = ++_loadNumber;
            }

            IsLoadingItems = true;
            CancellationToken token = cancellation.Token;

            Task<List<TItem>> load = Task.Factory.StartNew(() =>
            {
                List<TItem> items = new List<TItem>();

                if (dataSource != null)
                {
                    foreach (TSource item in dataSource.Query<TSource>())
                    {
                        token.ThrowIfCancellationRequested();
                        if (item is TItem result && (condition == null || condition.IsSatisfied(item)))
                        {
                            items.Add(result);
                        }
                    }
                }

                if (comparer != null)
                {
                    // OrderBy keeps the source order of equal items.
                    items = items.OrderBy(i => i, comparer).ToList();
                }
                return items;
            }, token, TaskCreationOptions.None, _backgroundTaskScheduler);

            Task publish = load.ContinueWith(t =>
            {
                lock (_lock)
                {
                    if (loadNumber != _loadNumber)
                    {
                        return;
                    }
                    _cancellation = null;
                }

                if (t.Status == TaskStatus.RanToCompletion)
                {
                    Items = t.Result;
                }
                else if (t.IsFaulted)
                {
                    ApplicationLog.Instance.AddException(t.Exception.GetBaseException());
                }
                IsLoadingItems = false;
            }, CancellationToken.None, TaskContinuationOptions.None, _mainThreadTaskScheduler);

            lock (_lock)
            {
                // Wait waits for the load itself: the publishing needs the main thread, which may
                // be the one that waits.
                _loadTask = load;
            }
        }

        /// <summary>
        /// Reloads the items after <see cref="ConditionChangeDelay"/>, when
        /// <see cref="AutoLoadItems"/> is set; each call restarts the delay.
        /// </summary>
        public void EnqueLoadItems()
        {
            if (!AutoLoadItems)
            {
                return;
            }

            if (ConditionChangeDelay <= 0)
            {
                EnsureAutoLoadProducts();
                return;
            }

            lock (_lock)
            {
                _delayTimer?.Dispose();
                _delayTimer = new Timer(OnDelayElapsed, ++_delayNumber, ConditionChangeDelay, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Cancels a delayed reload and a running load; the items stay as they are.
        /// </summary>
        public void Cancel()
        {
            lock (_lock)
            {
                _delayTimer?.Dispose();
                _delayTimer = null;

                if (_cancellation == null)
                {
                    return;
                }
                _cancellation.Cancel();
                _cancellation = null;
                _loadNumber++;
            }
            IsLoadingItems = false;
        }

        /// <summary>
        /// Waits at most <paramref name="milliseconds"/> for the running load to end; true when it
        /// has ended.
        /// </summary>
        public bool Wait(int milliseconds)
        {
            Task task;
            lock (_lock)
            {
                task = _loadTask;
            }

            if (task == null)
            {
                return true;
            }

            try
            {
                return task.Wait(milliseconds);
            }
            catch (AggregateException)
            {
                return true;
            }
        }

        /// <summary>
        /// Loads the items when <see cref="AutoLoadItems"/> is set.
        /// </summary>
        protected virtual void EnsureAutoLoadProducts()
        {
            if (AutoLoadItems)
            {
                LoadItems();
            }
        }

        protected override void DoOnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.DoOnPropertyChanged(e);

            string name = e.PropertyName;
            if (name == null || name == nameof(DataSource) || name == nameof(Condition) || name == nameof(Comparer) || name == nameof(AutoLoadItems))
            {
                EnqueLoadItems();
            }
            else if (name.StartsWith(nameof(Condition) + "."))
            {
                Func<string, bool> skip = SkipConditionChangePredicate;
                if (skip == null || !skip(name))
                {
                    EnqueLoadItems();
                }
            }
        }

        private void OnDelayElapsed(object state)
        {
            lock (_lock)
            {
                if ((int)state != _delayNumber || _delayTimer == null)
                {
                    return;
                }
                _delayTimer.Dispose();
                _delayTimer = null;
            }

            Task.Factory.StartNew(EnsureAutoLoadProducts, CancellationToken.None, TaskCreationOptions.None, _mainThreadTaskScheduler);
        }

        #endregion
    }

    /// <summary>
    /// Loads the items of type <typeparamref name="T"/> of a data source that satisfy a condition.
    /// </summary>
    public class DataSourceFilter<T> : DataSourceFilter<T, T>
    {
        public DataSourceFilter()
        {
        }

        public DataSourceFilter(TaskScheduler backgroundTaskScheduler, TaskScheduler mainThreadTaskScheduler)
            : base(backgroundTaskScheduler, mainThreadTaskScheduler)
        {
        }
    }
}
