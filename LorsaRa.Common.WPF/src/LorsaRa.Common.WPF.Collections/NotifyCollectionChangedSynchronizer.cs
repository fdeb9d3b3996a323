/*
 * Mirrors two lists in both directions. The constructor first rebuilds the target from the source,
 * then subscribes to whichever list raises collection change events. Each event is applied to the
 * other list under a shared guard, so the change that this causes is not applied back.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace LorsaRa.Common.WPF.Collections
{
    /// <summary>
    /// Keeps two lists equal: the target is filled from the source, and later changes of either
    /// list that notifies them are made in the other, skipping items the filter refuses.
    /// Disposing stops it.
    /// </summary>
    public class NotifyCollectionChangedSynchronizer : IDisposable
    {
        private readonly IList _source;
        private readonly IList _target;
        private readonly Func<object, bool> _filter;
        /// <summary>
        /// Set while one list is being changed. Example: an add to the source calls to.Add, the
        /// target raises its own event, and Apply returns at once instead of echoing the add.
        /// </summary>
        private bool _updating;

        public NotifyCollectionChangedSynchronizer(IList source, IList target, Func<object, bool> filter = null)
        {
            ValidationHelper.ValidateNonNullArgument(source, nameof(source));
            ValidationHelper.ValidateNonNullArgument(target, nameof(target));
            _source = source;
            _target = target;
            // Without a filter every item passes.
            _filter = filter ?? (i => true);

            // Runs before subscribing, so the initial clear and refill raise no handling here.
            Reset(_source, _target);
            if (_source is INotifyCollectionChanged s)
            {
                s.CollectionChanged += OnSourceChanged;
            }
            if (_target is INotifyCollectionChanged t)
            {
                t.CollectionChanged += OnTargetChanged;
            }
        }

        public void Dispose()
        {
            if (_source is INotifyCollectionChanged s)
            {
                s.CollectionChanged -= OnSourceChanged;
            }
            if (_target is INotifyCollectionChanged t)
            {
                t.CollectionChanged -= OnTargetChanged;
            }
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Apply(e, _source, _target);

        private void OnTargetChanged(object sender, NotifyCollectionChangedEventArgs e) => Apply(e, _target, _source);

        private void Apply(NotifyCollectionChangedEventArgs e, IList from, IList to)
        {
            if (_updating)
            {
                return;
            }
            _updating = true;
            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (object item in e.NewItems)
                        {
                            // The filter holds in both directions. The Contains check stops an
                            // item that the other list already holds from being added twice.
                            if (_filter(item) && !to.Contains(item))
                            {
                                // Appended at the end whatever index the change had, so positions
                                // can differ between the lists.
                                to.Add(item);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // Removal ignores the filter.
                        foreach (object item in e.OldItems)
                        {
                            to.Remove(item);
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        // Moves are ignored, so order is not kept in step.
                        break;
                    default:
                        // Replace and Reset rebuild the receiving list whole from the changed one.
                        Reset(from, to);
                        break;
                }
            }
            finally
            {
                _updating = false;
            }
        }

        private void Reset(IList from, IList to)
        {
            to.Clear();
            foreach (object item in from)
            {
                if (_filter(item))
                {
                    to.Add(item);
                }
            }
        }
    }
}
