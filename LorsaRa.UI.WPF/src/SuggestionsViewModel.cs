/*
 * Mirrors an ISuggestionsService's suggestions into an observable collection and reports each
 * selection back to the service. Whenever the model is replaced, the view model moves its
 * OnOutdated subscription to the new service and reloads, and each later OnOutdated also reloads.
 * The clear and remove commands only call the service, so the collection changes only through
 * those reloads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM;

namespace LorsaRa.UI.WPF
{
    public class SuggestionsViewModel : SimpleViewModelBase<ISuggestionsService>
    {
        private object _selectedSuggestion;
        public ObservableCollection<object> Suggestions { get; } = new();

        public SuggestionsViewModel(ISuggestionsService suggestionsService)
        {
            Model = suggestionsService;
        }

        public object SelectedSuggestion
        {
            get => _selectedSuggestion;
            // The change test is reference inequality on object, so two distinct boxed copies of
            // an equal value still count as a change.
            set => SetValue(nameof(SelectedSuggestion), value != _selectedSuggestion, value, ref _selectedSuggestion);
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (propertyName == nameof(SelectedSuggestion))
            {
                // Every new selection is passed to the service, including null when the selection
                // is cleared.
                Model?.OnSuggestionUsed(newValue);
            }
        }

        protected override void InitCommands()
        {
            Commands.Add(ClearSuggestions, CanClearSuggestions, nameof(ClearSuggestions), ResourceValue<string>.GetValue("Clear"));
            // The removal task is discarded, so the command returns before the service finishes.
            Commands.Add<object>(s => _ = RemoveSuggestion(s), CanRemoveSuggestion, nameof(RemoveSuggestion), ResourceValue<string>.GetValue("Remove"));
        }

        protected override async void OnModelChanged(ISuggestionsService newValue, ISuggestionsService oldValue)
        {
            base.OnModelChanged(newValue, oldValue);

            if (oldValue is not null)
            {
                oldValue.OnOutdated -= OnSuggestionServiceOutdated;
            }

            if (newValue is not null)
            {
                newValue.OnOutdated += OnSuggestionServiceOutdated;
            }

            // A null new model still reaches LoadSuggestions, which then empties the list.
            await LoadSuggestions();
        }

        private bool CanClearSuggestions()
        {
            return Model != null;
        }

        private bool CanRemoveSuggestion(object obj)
        {
            return obj != null && Model != null;
        }

        private async Task ClearSuggestions()
        {
            await Model.ClearSuggestions();
        }

        private async Task RemoveSuggestion(object obj)
        {
            await Model.RemoveSuggestion(obj);
        }

        private async Task LoadSuggestions()
        {
            // The old list stays in place until the service answers. It is then cleared and
            // refilled in the service's order, and a null or empty result leaves it empty.
            var suggestions = Model is null ? null : await Model.GetSuggestions();
            if (Suggestions.Any())
            {
                Suggestions.Clear();
            }

            if (suggestions?.Count() > 0)
            {
                foreach (var suggestion in suggestions)
                {
                    Suggestions.Add(suggestion);
                }
            }
        }

        private async void OnSuggestionServiceOutdated(object sender, EventArgs e)
        {
            await LoadSuggestions();
        }
    }
}
