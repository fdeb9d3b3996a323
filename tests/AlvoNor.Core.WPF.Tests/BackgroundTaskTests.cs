/*
 * Hands a cold task to BackgroundTaskViewModel.Create and checks that the view model runs it and
 * reports the ending through NavigateBackRequested: true when the task completes, false after
 * Cancel. Both schedulers passed are TaskScheduler.Default.
 */
using AlvoNor.Core.WPF;

namespace AlvoNor.Core.WPF.Tests
{
    /// <summary>
    /// The progress window of a background task (printing waits for data files): the task starts,
    /// the window closes when it ends, and Cancel ends it.
    /// </summary>
    public class BackgroundTaskTests
    {
        [Fact]
        public async Task Task_RunsAndClosesTheWindow()
        {
            bool ran = false;
            bool? closed = null;
            using var gate = new ManualResetEventSlim();
            // The gate holds the task until the handler below is attached, so its completion
            // cannot be missed.
            var task = new Task(() => { gate.Wait(); ran = true; });

            // task is passed by ref and awaited afterwards, so the test awaits whatever task
            // Create leaves in the variable.
            var viewModel = BackgroundTaskViewModel.Create(ref task, "VentiCAD", "Downloading", new CancellationTokenSource(), TaskScheduler.Default, TaskScheduler.Default);
            viewModel.NavigateBackRequested += (s, e) => closed = e.Value;
            gate.Set();
            await task;

            Assert.True(ran);
            Assert.True(closed);
            Assert.Equal("Downloading", viewModel.Text);
        }

        [Fact]
        public async Task Cancel_EndsTheTaskAsCancelled()
        {
            var tokenSource = new CancellationTokenSource();
            bool? closed = null;
            var task = new Task(() =>
            {
                while (true)
                {
                    Thread.Sleep(10);
                    // Polls every 10 ms. The token thrown is the one given to the Task
                    // constructor, so the task ends cancelled rather than faulted.
                    tokenSource.Token.ThrowIfCancellationRequested();
                }
            }, tokenSource.Token);

            var viewModel = BackgroundTaskViewModel.Create(ref task, "VentiCAD", "Downloading", tokenSource, TaskScheduler.Default, TaskScheduler.Default);
            viewModel.NavigateBackRequested += (s, e) => closed = e.Value;
            viewModel.ExecuteCommand("Cancel");

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => task);
            // A cancelled run closes with false, and Cancel is no longer available afterwards.
            Assert.False(closed);
            Assert.False(viewModel.CanExecuteCommand("Cancel"));
        }
    }
}
