/*
 * View model for a download's progress. Setting WebClient subscribes to the client's progress and
 * completion events and disposes the client it replaces. Progress events copy the percentage and
 * user state into properties, completion navigates back and clears, and Cancel asks the client to
 * cancel.
 */
using LorsaRa.Common;
using LorsaRa.Common.Text;
using System.ComponentModel;
using System.Net;

namespace LorsaRa.UI.WPF
{
	public class DownloadProgressViewModel : CancelProgresViewModel
	{
		public WebClient WebClient
		{
			get { return _webClient; }
			set
			{
				SetValue(nameof(WebClient), _webClient != value, value, ref _webClient);
			}
		}
		private WebClient _webClient;

		public object State
		{
			get { return _state; }
			private set
			{
				SetValue(nameof(State), _state != value, value, ref _state);
			}
		}
		private object _state;

		public override void Cancel()
		{
			if (WebClient != null)
			{
				WebClient.CancelAsync();
			}
		}

		/// <summary>
		/// This empty override keeps the base reaction to percentage changes from running.
		/// </summary>
		protected override void OnProgressPercentageChanged(int newValue, int oldValue)
		{
		}

		protected virtual void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			ProgressPercentage = e.ProgressPercentage;
			State = e.UserState;
		}

		protected virtual void OnDownloadCompleted(object sender, AsyncCompletedEventArgs e)
		{
			NavigateBack();
			Clear();
		}

		protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
		{
			base.DoOnPropertyChanged(propertyName, newValue, oldValue);
			if (propertyName == nameof(WebClient))
			{
				// The handlers can move from the old client to the new one, and the old client can
				// be disposed, only when oldValue and newValue carry the previous and new clients.
				var oldWebClient = oldValue as WebClient;
				if (oldWebClient != null)
				{
					oldWebClient.DownloadFileCompleted -= OnDownloadCompleted;
					oldWebClient.DownloadProgressChanged -= OnDownloadProgressChanged;
					oldWebClient.Dispose();
				}

				var newWebClient = newValue as WebClient;
				if (newWebClient != null)
				{
					newWebClient.DownloadFileCompleted += OnDownloadCompleted;
					newWebClient.DownloadProgressChanged += OnDownloadProgressChanged;
				}
			}
		}
	}
}
