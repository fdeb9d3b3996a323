using System;

namespace LorsaRa.Common.Computations
{
    /// <summary>
    /// A computation that runs in the background and reports its progress.
    /// </summary>
    public interface IComputation
    {
        /// <summary>
        /// Raised, possibly on a worker thread, when the computation has finished or was cancelled.
        /// </summary>
        event EventHandler ComputationCompleted;

        /// <summary>
        /// Raised, possibly on a worker thread, as the computation goes on.
        /// </summary>
        event EventHandler<ComputationProgressEventArgs> ComputationProgressChanged;

        /// <summary>
        /// Asks the computation to stop; it completes soon after.
        /// </summary>
        void CancelAsync();
    }

    /// <summary>
    /// How far a computation is, in percent, and what it is doing.
    /// </summary>
    public class ComputationProgressEventArgs : EventArgs
    {
        public ComputationProgressEventArgs(int percentage, object state = null)
        {
            Percentage = percentage;
            State = state;
        }

        public int Percentage { get; }

        public object State { get; }
    }
}
