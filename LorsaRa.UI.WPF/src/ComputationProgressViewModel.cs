/*
 * Ties the cancellable progress display to an IComputation. Assigning Computation moves the
 * completion and progress handlers from the old computation to the new one, and progress reports
 * update ProgressPercentage and State. When a handler fires on a background thread, it queues its
 * work on the application dispatcher, or on the current thread's dispatcher when no application
 * exists. Completion clears Computation, calls NavigateBack and then Clear. Cancel asks a running
 * computation to cancel asynchronously instead of clearing at once.
 */
using LorsaRa.Common.Computations;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace LorsaRa.UI.WPF
{
    public class ComputationProgressViewModel : CancelProgresViewModel
    {
        #region Properties

        #region Computation Property

        private IComputation _computation;
        public IComputation Computation
        {
            get { return _computation; }
            set
            {
                SetValue("Computation", _computation != value, value, ref _computation);
            }
        }
        #endregion

        #region State Property

        private object _state;
        public object State
        {
            get { return _state; }
            // Set only from progress reports, and holds the state object carried by the latest
            // one.
            private set { SetValue("State", _state != value, value, ref _state); }
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// With a computation present, cancellation is only requested and this view model is left
        /// as it is. With none, base Cancel runs Clear.
        /// </summary>
        public override void Cancel()
        {
            if (Computation != null)
            {
                Computation.CancelAsync();
            }
            else
            {
                base.Cancel();
            }
        }

        /// <summary>
        /// Base cleanup runs first, then Computation is set to null. Once that change is reported,
        /// the handlers are detached from the old computation.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Computation = null;
        }

        /// <summary>
        /// Hook for subclasses, called after the handlers have been moved. Either argument may be
        /// null.
        /// </summary>
        protected virtual void OnComputationChanged(IComputation oldValue, IComputation newValue)
        {

        }

        protected virtual void OnComputationCompleted(object sender, EventArgs e)
        {
            // Background-thread completions are queued with BeginInvoke rather than run inline, so
            // the raising thread does not wait for the UI work.
            if (Thread.CurrentThread.IsBackground)
            {
                var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
                dispatcher.BeginInvoke(new Action(delegate
                                                             {
                                                                 // Clearing Computation before NavigateBack and Clear
                                                                 // makes any progress update still queued return
                                                                 // early.
                                                                 Computation = null;
                                                                 NavigateBack();
                                                                 Clear();
                                                             }));
            }
            else
            {
                Computation = null;
                NavigateBack();
                Clear();
            }
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            switch (propertyName)
            {
                case "Computation":
                    // Unsubscribing the old computation stops a replaced computation from driving
                    // this view model. The pattern matches skip null on either side.
                    if (oldValue is IComputation oldComputation)
                    {
                        oldComputation.ComputationCompleted -= OnComputationCompleted;
                        oldComputation.ComputationProgressChanged -= OnComputationProgressChanged;
                    }
                    if (newValue is IComputation computation)
                    {
                        computation.ComputationCompleted += OnComputationCompleted;
                        computation.ComputationProgressChanged += OnComputationProgressChanged;
                    }

                    // Runs after resubscription, so a subclass already sees the new computation
                    // wired up.
                    OnComputationChanged(oldValue as IComputation, newValue as IComputation);
                    break;
            }
        }

        #endregion

        private void OnComputationProgressChanged(object sender, ComputationProgressEventArgs e)
        {
            if (Thread.CurrentThread.IsBackground)
            {
                var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
                // The event args are passed as the BeginInvoke argument and cast back inside the
                // delegate.
                dispatcher.BeginInvoke(new Action<object>(delegate(object param)
                                                             {
                                                                 // An update queued before completion may run after
                                                                 // Computation was cleared. It is dropped so that a
                                                                 // finished run's late report changes nothing.
                                                                 if (Computation == null)
                                                                 {
                                                                     return;
                                                                 }
                                                                 var args = (ComputationProgressEventArgs)param;
                                                                 ProgressPercentage = args.Percentage;
                                                                 State = args.State;
                                                             }), e);
            }
            else
            {
                // On a non-background thread the values are applied directly, with no null check
                // on Computation.
                ProgressPercentage = e.Percentage;
                State = e.State;
            }
        }
    }
}
