/*
 * Checks that Manager drops a notification ten seconds after StartTimer and keeps those whose
 * timer never started. The static constructor's null factory lets the timers run without a UI
 * thread.
 */
using System.ComponentModel;
using LorsaRa.Common.Factories;
using AlvoNor.Core.Notifications;

namespace AlvoNor.Core.Tests
{
    public class NotificationTests
    {
        static NotificationTests()
        {
            // The program registers the WPF dispatcher here (LorsaRa.UI.WPF DispatcherSynchronizer); without a
            // synchronizing object the timers raise Elapsed on the thread pool.
            FactoryProvider.Instance.Register(typeof(ISynchronizeInvoke), new DelegateFactory<ISynchronizeInvoke>("None", () => null));
        }

        [Fact]
        public async Task Notification_IsRemovedTenSecondsAfterItsTimerStarts()
        {
            var manager = new Manager();
            var shown = new Notification("shown");
            var waiting = new ProductNotification("waiting", "DUO 1500");
            manager.Notifications.Add(shown);
            manager.Notifications.Add(waiting);

            // Only this notification's timer is started.
            manager.StartTimer(shown);
            // At 9 s it is still there and at 11 s it is gone, one second on either side of the
            // ten; the test takes 11 s.
            await Task.Delay(TimeSpan.FromSeconds(9));
            Assert.Contains(shown, manager.Notifications);
            await Task.Delay(TimeSpan.FromSeconds(2));

            // The notification whose timer never started is the only one left.
            Assert.Equal(new object[] { waiting }, manager.Notifications);
        }
    }
}
