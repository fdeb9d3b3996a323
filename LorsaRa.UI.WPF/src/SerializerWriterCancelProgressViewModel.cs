/*
 * Progress view model for a document SerializerWriter. Assigning Writer moves the progress,
 * completion and cancellation handlers from the old writer to the new one. Progress events set
 * ProgressPercentage through an overridable hook. Completion, cancellation and the Cancel command
 * each hide the view.
 */
using System;
using System.Windows.Documents.Serialization;
using LorsaRa.Common.MVVM;
using CommunityToolkit.Mvvm.Input;

namespace LorsaRa.UI.WPF
{
    public class SerializerWriterCancelProgressViewModel : CancelProgresViewModel
    {
        public SerializerWriter Writer
        {
            get { return _writer; }
            set { SetValue<SerializerWriter>("Writer", _writer != value, value, ref _writer, true); }
        }

        public override void Cancel()
        {
            if(Writer != null)
            {
                try
                {
                    // Any exception from CancelAsync is ignored, so the view is still hidden
                    // below.
                    Writer.CancelAsync();
                }
                catch
                {
                }
            }

            IsVisible = false;
        }

        /// <summary>
        /// Returns the writer's own percentage unchanged; a subclass can map it to another range.
        /// </summary>
        protected virtual int ComputeProgressPercentage(WritingProgressChangedEventArgs e)
        {
            return e.ProgressPercentage;
        }

        protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
        {
            base.DoOnPropertyChanged(propertyName, newValue, oldValue);

            if (propertyName == nameof(Writer))
            {
                // Unhooking the replaced writer stops its later events from changing this view.
                // Cancellation shares the completion handler, so either outcome hides the view.
                if (oldValue is SerializerWriter writer)
                {
                    writer.WritingProgressChanged -= OnWriterWritingProgressChanged;
                    writer.WritingCompleted -= OnWriterWritingCompleted;
                    writer.WritingCancelled -= OnWriterWritingCompleted;
                }
                if(newValue is SerializerWriter writer1)
                {
                    writer1.WritingProgressChanged += OnWriterWritingProgressChanged;
                    writer1.WritingCompleted += OnWriterWritingCompleted;
                    writer1.WritingCancelled += OnWriterWritingCompleted;
                }
            }
        }

        private void OnWriterWritingCompleted(object sender, EventArgs e)
        {
            IsVisible = false;
        }

        private void OnWriterWritingProgressChanged(object sender, WritingProgressChangedEventArgs e)
        {
            ProgressPercentage = ComputeProgressPercentage(e);
        }

        private SerializerWriter _writer;
    }
}
