/*
 * Drives a data source filter over four named groups and one data item, all stored in a compressed
 * XML file. The filter loads the items that satisfy a negatable condition on pool schedulers,
 * sorts them ordinally by name, and reloads when the condition changes. Helpers wait until loading
 * has ended. The tests check the loaded order, the sequence of property changes, skipped condition
 * changes and cancellation.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Conditions;

namespace LorsaRa.Data.Tests
{
    public class DataSourceFilterTests : IDisposable
    {
        private readonly string _fileName = Path.Combine(Path.GetTempPath(), "LorsaRa.Data.Tests", Guid.NewGuid() + ".db");
        private readonly CompressedXmlDataSource _source;

        public DataSourceFilterTests()
        {
            string[] names = { "Beta", "Alpha", "Gamma", "Delta" };
            // The data item is stored alongside the groups, so the group filter has to leave it
            // out.
            new CompressedXmlDataSource { FileName = _fileName }
                .Write(names.Select(n => new Group { Name = new MultiCulture<string>(n) }).Append<object>(new Data()).ToArray(), "Groups", new Version(1, 0));

            _source = new CompressedXmlDataSource { FileName = _fileName };
            _source.Reader.Initializators.Add(r =>
            {
                LorsaRa.Common.Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
                Helper.AddXMLActivators(r.Version, r.Activators, r.XmlParsers);
            });
        }

        public void Dispose()
        {
            File.Delete(_fileName);
        }

        private static string[] Names(DataSourceFilter<Group> filter)
        {
            return filter.Items.Select(g => g.Name.Current).ToArray();
        }

        /// <summary>
        /// Waits until no load is running and items exist, then gives the filter up to a second
        /// more to finish its pending work before any assertion.
        /// </summary>
        private static void WaitForItems(DataSourceFilter<Group> filter)
        {
            Assert.True(SpinWait.SpinUntil(() => !filter.IsLoadingItems && filter.Items != null, 5000));
            filter.Wait(1000);
        }

        private DataSourceFilter<Group> CreateFilter(NegatableCondition<Group> condition)
        {
            // Both schedulers are the default pool scheduler, so loading runs off the test thread.
            // AutoLoadItems makes the filter load without any explicit call.
            return new DataSourceFilter<Group>(TaskScheduler.Default, TaskScheduler.Default)
            {
                DataSource = _source,
                Condition = condition,
                Comparer = Comparer<Group>.Create((a, b) => string.Compare(a.Name.Current, b.Name.Current, StringComparison.Ordinal)),
                AutoLoadItems = true
            };
        }

        [Fact]
        public void LoadsTheSatisfyingItemsSortedAndReloadsWhenTheConditionChanges()
        {
            // Of the four names, only Alpha and Delta contain a lower-case l, and the ordinal
            // comparer puts them in that order.
            NegatableCondition<Group> condition = new NegatableCondition<Group>(new PredicateCondition<Group>(g => g.Name.Current.Contains('l')));
            DataSourceFilter<Group> filter = CreateFilter(condition);
            List<string> changes = new List<string>();
            filter.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            WaitForItems(filter);
            Assert.Equal(new[] { "Alpha", "Delta" }, Names(filter));

            changes.Clear();
            // Negating the condition selects Beta and Gamma. The last reported change is
            // IsLoadingItems, so Items is replaced before loading is reported as finished.
            condition.IsNegated = true;
            Assert.True(SpinWait.SpinUntil(() => changes.Contains(nameof(filter.Items)), 5000));
            WaitForItems(filter);
            Assert.Equal(new[] { "Beta", "Gamma" }, Names(filter));
            Assert.Equal(nameof(filter.IsLoadingItems), changes.Last());
        }

        [Fact]
        public void SkippedConditionChangesAndCancelledLoadsLeaveTheItems()
        {
            NegatableCondition<Group> condition = new NegatableCondition<Group>(new PredicateCondition<Group>(g => g.Name.Current.Contains('l')));
            DataSourceFilter<Group> filter = CreateFilter(condition);
            WaitForItems(filter);
            IList<Group> items = filter.Items;

            // The predicate receives the path of the changed property. Skipping
            // Condition.IsNegated means negation starts no reload, so Items stays the same list.
            filter.SkipConditionChangePredicate = name => name == "Condition.IsNegated";
            condition.IsNegated = true;
            Thread.Sleep(200);
            Assert.Same(items, filter.Items);

            // With a 300 ms delay, the reload is still pending when Cancel runs. After 500 ms the
            // old list is therefore still in place and no load is in progress.
            filter.ConditionChangeDelay = 300;
            filter.SkipConditionChangePredicate = null;
            condition.IsNegated = false;
            filter.Cancel();
            Thread.Sleep(500);
            Assert.Same(items, filter.Items);
            Assert.False(filter.IsLoadingItems);
        }
    }
}
