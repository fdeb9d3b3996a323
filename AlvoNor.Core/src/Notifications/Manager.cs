/*
 * Keeps a list of notification objects and gives each one a timer that later removes it from the
 * list. Adding an item to Notifications raises the list's change event, which creates an unstarted
 * timer keyed by that item. StartTimer starts that timer. When it elapses, the item is removed
 * from the list, and the resulting change event stops, detaches and disposes the timer. The list
 * and the timer dictionary must stay in step, with one timer per listed item.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Factories;

namespace AlvoNor.Core.Notifications
{
    public class Manager
    {
        /// <summary>
        /// Timers are created and disposed by this list's CollectionChanged handler, so
        /// notifications are added and removed through the list, never through _timers directly.
        /// </summary>
        private NotifyChangeList<object> _notifications;
        /// <summary>
        /// Keyed by the notification object itself, so lookups use its Equals and GetHashCode, and
        /// adding an equal object twice makes Dictionary.Add throw in AddTimer.
        /// </summary>
        private Dictionary<object, System.Timers.Timer> _timers;

        public Manager()
        {
            _notifications = new NotifyChangeList<object>();
            // Subscribed while the list is still empty, so every item added afterwards passes
            // through AddTimer.
            _notifications.CollectionChanged += OnNotificationsChanged;

            _timers = new Dictionary<object, System.Timers.Timer>();
        }

        public IList<object> Notifications
        {
            get { return _notifications; }
        }

        public void StartTimer(object notification)
        {
            // avoid "no notification for the passed notification"-exception when delegate was called in 
            // a different context
            if (notification == null)
                return;

            System.Timers.Timer timer;
            // A notification with no timer is silently ignored here.
            if (_timers.TryGetValue(notification, out timer))
                timer.Start();
        }
        private void AddTimer(object notification)
        {
            var timer = new System.Timers.Timer();
            // Interval is in milliseconds, so the notification disappears ten seconds after
            // StartTimer; creating the timer does not start it.
            timer.Interval = 10 * 1000;
            timer.Elapsed += OnTimerElapsed;

            // The first registered ISynchronizeInvoke factory supplies the SynchronizingObject, so
            // Elapsed, and with it the list removal, runs through that object; with no factory the
            // validation throws before the timer is stored.
            var factory = FactoryProvider.Instance.FactoriesFor(typeof(ISynchronizeInvoke), false).FirstOrDefault();
            ValidationHelper.ValidateNonNullArgument(factory, "factory");
            timer.SynchronizingObject = factory.CreateObject() as ISynchronizeInvoke;

            _timers.Add(notification, timer);
        }

        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var afterElapsedSender = sender as System.Timers.Timer;
            // Detached first, so a timer that elapses again before it is disposed does not repeat
            // the removal.
            afterElapsedSender.Elapsed -= OnTimerElapsed;
            var keyValuePair =
                _timers.FirstOrDefault(kvp => kvp.Value == sender);
            // When the list reports this removal in OldItems, RemoveTimer runs and disposes this
            // same timer.
            _notifications.Remove(keyValuePair.Key);            
        }

        private void RemoveTimer(object notification)
        {
            // The indexer throws KeyNotFoundException for an item that has no timer.
            var timer = _timers[notification];
            timer.Stop();
            timer.Elapsed -= OnTimerElapsed;
            _timers.Remove(notification);
            // Disposed only after leaving the dictionary, so no later lookup returns a disposed
            // timer.
            timer.Dispose();
        }

        private void OnNotificationsChanged(object sender,
                                            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A replace reports both collections; new timers are created before the old ones are
            // removed.
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                    AddTimer(item);
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                    RemoveTimer(item);
            }
        }
    }

    public class Notification
    {
        public Notification(string text)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(text, "text");
            Text = text;
        }

        public string Text { get; }
    }

    public class ProductNotification
    {
        public ProductNotification(string message, string productType)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(message, "message");
            ValidationHelper.ValidateNonNullOrEmptyArgument(productType, "regulatedProductType");            

            ProductType = productType;
            Message = message;
        }

        public string Message { get; }

        public string ProductType { get; }
    }
    
    /// <summary>
    /// Only the heater type is validated; the valve type is stored as given, null included.
    /// </summary>
    public class WaterMixingValveUpdatedNotification
    {
        public WaterMixingValveUpdatedNotification(string heaterType, string waterMixingValveType)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(heaterType, "heaterType");
            HeaterType = heaterType;
            WaterMixingValveType = waterMixingValveType;
        }

        public string HeaterType { get; }

        public string WaterMixingValveType { get; }
    }
}
