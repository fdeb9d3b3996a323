using System;
using System.Threading.Tasks;

namespace LorsaRa.Common.Bugs
{
    /// <summary>
    /// Sends a report of a fault to wherever the program collects them. The program gives its
    /// reporter to the initialization object; the sender itself is the subclass's business.
    /// </summary>
    public abstract class IssueReporter
    {
        #region Constructors

        protected IssueReporter()
        {
            AppInfo = new AppInfo();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised before each report is sent, so the program can fill <see cref="SystemInfo"/>.
        /// </summary>
        public event EventHandler SendingReport;

        #endregion

        #region Properties

        public AppInfo AppInfo { get; set; }

        public SystemInfo SystemInfo { get; set; }

        #endregion

        #region Methods

        public abstract void ReportIssue(Issue issue);

        /// <summary>
        /// Logs the exception, then sends its report on a worker thread. A failing send is logged
        /// and goes no further.
        /// </summary>
        public Task AddToLogAndSendReportAsync(Exception exception, string description = null)
        {
            ApplicationLog.Instance.AddException(exception);
            var issue = new Issue(exception, description);
            return Task.Run(() => SendReport(issue));
        }

        /// <summary>
        /// Raises <see cref="SendingReport"/> and reports the issue; a failure is logged.
        /// </summary>
        public void SendReport(Issue issue)
        {
            try
            {
                SendingReport?.Invoke(this, EventArgs.Empty);
                ReportIssue(issue);
            }
            catch (Exception ex)
            {
                ApplicationLog.Instance.AddException(ex);
            }
        }

        #endregion
    }
}
