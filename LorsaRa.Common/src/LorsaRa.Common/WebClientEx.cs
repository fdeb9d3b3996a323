using System;
using System.ComponentModel;
using System.Net;

namespace LorsaRa.Common
{
    /// <summary>
    /// A <see cref="WebClient"/> whose requests time out and whose file downloads are tried again
    /// when they fail.
    /// </summary>
#pragma warning disable SYSLIB0014
    public class WebClientEx : WebClient
    {
        #region Fields

        private Uri _address;
        private string _fileName;
        private int _attemptsLeft;

        #endregion

        #region Properties

        /// <summary>
        /// How long a request may wait for an answer.
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(100);

        #endregion

        #region Methods

        /// <summary>
        /// Downloads the file, trying up to <paramref name="attempts"/> times while it fails.
        /// <see cref="WebClient.DownloadFileCompleted"/> is raised once, for the last attempt, with
        /// <paramref name="userToken"/> as its user state.
        /// </summary>
        public void DownloadFileAsync(Uri address, string fileName, int attempts, object userToken)
        {
            ValidationHelper.ValidateNonNullArgument(address, nameof(address));
            _address = address;
            _fileName = fileName;
            _attemptsLeft = System.Math.Max(1, attempts) - 1;
            DownloadFileAsync(address, fileName, userToken);
        }

        protected override void OnDownloadFileCompleted(AsyncCompletedEventArgs e)
        {
            if (e.Error != null && !e.Cancelled && _attemptsLeft > 0 && _address != null)
            {
                _attemptsLeft--;
                ApplicationLog.Instance.AddEntry("Download of " + _address + " failed, trying again: " + e.Error.Message);
                DownloadFileAsync(_address, _fileName, e.UserState);
                return;
            }
            base.OnDownloadFileCompleted(e);
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Timeout = (int)Timeout.TotalMilliseconds;
            }
            return request;
        }

        #endregion
    }
#pragma warning restore SYSLIB0014
}
