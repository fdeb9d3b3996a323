/*
 * Drives SuggestionsViewModel through an in-memory ISuggestionsService. The view model is expected
 * to load the service's list, pass remove and clear commands to the service, and reload when the
 * service raises OnOutdated. It must also report a chosen suggestion through OnSuggestionUsed.
 */
using LorsaRa.Common.Collections;
using LorsaRa.UI.WPF;

namespace LorsaRa.UI.Tests
{
    /// <summary>
    /// The suggestions shown while a value is typed follow the service that keeps them.
    /// </summary>
    public class SuggestionsTests
    {
        [Fact]
        public void SuggestionsAreLoadedAndReloadedWhenTheServiceChanges()
        {
            var service = new ListSuggestions("10", "20");
            var viewModel = new SuggestionsViewModel(service);
            Assert.Equal(new object[] { "10", "20" }, viewModel.Suggestions);

            // The service removes the item and raises OnOutdated; the shown list can only reflect
            // this by reloading.
            viewModel.ExecuteCommand("RemoveSuggestion", "10");
            Assert.Equal(new object[] { "20" }, viewModel.Suggestions);

            viewModel.ExecuteCommand("ClearSuggestions");
            Assert.Empty(viewModel.Suggestions);
        }

        [Fact]
        public void ChoosingASuggestionTellsTheService()
        {
            var service = new ListSuggestions("10");
            var viewModel = new SuggestionsViewModel(service);

            viewModel.SelectedSuggestion = "10";

            Assert.Equal("10", service.Used);
            // RemoveSuggestion with a null argument is expected to be unavailable.
            Assert.False(viewModel.CanExecuteCommand("RemoveSuggestion", null));
        }

        /// <summary>Suggestions kept in a list; a change makes the shown ones outdated.</summary>
        private class ListSuggestions : ISuggestionsService
        {
            private readonly List<object> _items;

            /// <summary>
            /// params gathers the arguments into a list that the service owns and changes.
            /// </summary>
            public ListSuggestions(params object[] items) => _items = items.ToList();

            public object Used { get; private set; }

            public event EventHandler OnOutdated;

            /// <summary>
            /// ToArray hands out a snapshot, so later changes to _items do not alter a list already
            /// returned.
            /// </summary>
            public Task<IEnumerable<object>> GetSuggestions() => Task.FromResult<IEnumerable<object>>(_items.ToArray());

            public void AddSuggestion(object suggestion) => Change(() => _items.Add(suggestion));

            public void OnSuggestionUsed(object suggestion) => Used = suggestion;

            public Task RemoveSuggestion(object suggestion)
            {
                Change(() => _items.Remove(suggestion));
                return Task.CompletedTask;
            }

            public Task ClearSuggestions()
            {
                Change(_items.Clear);
                return Task.CompletedTask;
            }

            /// <summary>
            /// Every change runs first and OnOutdated is raised afterwards, so a handler that
            /// reloads sees the new contents.
            /// </summary>
            private void Change(Action change)
            {
                change();
                OnOutdated?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
