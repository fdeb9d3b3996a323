/*
 * Checks SelectorViewModel and NotifyCollectionChangedSynchronizer through their public behaviour.
 * Commands run by name against a list the caller owns, and two observable collections are kept in
 * step in both directions.
 */
using System.Collections.ObjectModel;
using LorsaRa.Common.WPF.Collections;
using LorsaRa.UI.WPF;

namespace LorsaRa.UI.Tests
{
    /// <summary>
    /// Choosing items: the selector dialog's commands, and the synchronizer that keeps a view
    /// model's selected items and a control's selection equal.
    /// </summary>
    public class SelectionTests
    {
        [Fact]
        public void SelectorChoosesItemsOnceAndConfirmsOnlyAChoice()
        {
            var chosen = new List<string>();
            var selector = new SelectorViewModel<string>(chosen, new[] { "a", "b", "c" });
            Assert.False(selector.CanExecuteCommand("OK"));

            selector.ExecuteCommand("Select", "b");
            // Selecting the same item twice must leave one entry. OK becomes available once the
            // list is non-empty.
            selector.ExecuteCommand("Select", "b");
            Assert.Equal(new[] { "b" }, chosen);
            Assert.True(selector.CanExecuteCommand("OK"));

            // SelectAll fills the caller's list from the source, in source order.
            selector.ExecuteCommand("SelectAll");
            Assert.Equal(new[] { "a", "b", "c" }, chosen);

            selector.ExecuteCommand("Clear", "a");
            Assert.Equal(new[] { "b", "c" }, chosen);
        }

        [Fact]
        public void SelectorForgetsTheChoiceWhenTheSourceChanges()
        {
            var chosen = new List<int> { 1, 2 };
            var selector = new SelectorViewModel<int>(chosen, new[] { 1, 2, 3 });

            // Assigning a new source empties the caller's list in place.
            selector.Source = new[] { 7, 8 };

            Assert.Empty(chosen);
            Assert.False(selector.CanExecuteCommand("OK"));
        }

        [Fact]
        public void SynchronizerFillsTheTargetAndFollowsBothListsUntilDisposed()
        {
            var source = new ObservableCollection<object> { "a", "placeholder", "b" };
            var target = new ObservableCollection<object> { "old" };
            // The filter drops "placeholder" only when copying from source to target, and the
            // target's earlier content is replaced.
            var synchronizer = new NotifyCollectionChangedSynchronizer(source, target, i => !Equals(i, "placeholder"));

            Assert.Equal(new object[] { "a", "b" }, target);

            source.Add("c");
            target.Remove("a");
            // Removing "a" from the target must reach the source. Adding "placeholder" must not
            // add a second copy to a source that already holds it.
            target.Add("placeholder");
            Assert.Equal(new object[] { "placeholder", "b", "c" }, source);
            Assert.Equal(new object[] { "b", "c", "placeholder" }, target);

            synchronizer.Dispose();
            // After Dispose, source changes no longer reach the target.
            source.Add("d");
            Assert.DoesNotContain("d", target);
        }
    }
}
