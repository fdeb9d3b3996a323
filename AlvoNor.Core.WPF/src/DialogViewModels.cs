using System;
using System.Threading;
using System.Threading.Tasks;
using LorsaRa.Common;
using LorsaRa.Common.MVVM;

namespace AlvoNor.Core.WPF
{
    /// <summary>
    /// The application settings dialog: edits a copy of the settings
    /// (<see cref="ApplicationSettings.GetDataForEditor"/>), applied on OK.
    /// </summary>
    public class ApplicationSettingsViewModel : WindowViewModelBase<ApplicationSettings>
    {
        protected override void InitCommands()
        {
            Commands.Add(OnOk, () => HasModel, "OK", "OK");
            Commands.Add(() => NavigateBack(false), null, "Cancel", "Cancel");
        }

        private void OnOk()
        {
            ApplicationSettings.Instance.Apply(Model);
            NavigateBack(true);
        }
    }

    /// <summary>
    /// The error dialog: the message of an exception, with its details.
    /// </summary>
    public class ApplicationErrorViewModel : WindowViewModelBase<Exception>
    {
        public ApplicationErrorViewModel(Exception exception) : base(exception)
        {
            WindowTitle = ApplicationInfo.Instance?.Name;
        }

        public string Message => Model?.Message;

        public string Details => Model?.ToString();

        protected override void InitCommands()
        {
            Commands.Add(() => NavigateBack(true), null, "Close", "Close");
        }
    }

    /// <summary>
    /// The progress window of a background task; it closes when the task ends.
    /// </summary>
    public class BackgroundTaskViewModel : WindowViewModelBase<object>
    {
        private readonly CancellationTokenSource _tokenSource;

        private BackgroundTaskViewModel(string title, string text, CancellationTokenSource tokenSource)
        {
            WindowTitle = title;
            Text = text;
            _tokenSource = tokenSource;
        }

        public string Text { get; }

        /// <summary>
        /// Starts <paramref name="task"/> on <paramref name="backgroundScheduler"/> and replaces it
        /// with a task that closes the window on <paramref name="mainThreadScheduler"/> when it has
        /// ended, then ends as it did.
        /// </summary>
        public static BackgroundTaskViewModel Create(ref Task task, string title, string text, CancellationTokenSource tokenSource,
            TaskScheduler backgroundScheduler, TaskScheduler mainThreadScheduler)
        {
            var viewModel = new BackgroundTaskViewModel(title, text, tokenSource);
            var work = task;
            task = work.ContinueWith(t =>
            {
                viewModel.NavigateBack(t.Status == TaskStatus.RanToCompletion);
                return t;
            }, CancellationToken.None, TaskContinuationOptions.None, mainThreadScheduler).Unwrap();
            work.Start(backgroundScheduler);
            return viewModel;
        }

        protected override void InitCommands()
        {
            Commands.Add(() => _tokenSource?.Cancel(), () => _tokenSource != null && !_tokenSource.IsCancellationRequested, "Cancel", "Cancel");
        }
    }
}
