/*
 * Sends issues to Bugsnag through a client that is created lazily on the first report. ReportIssue
 * stores the issue description in a field before it calls Notify. The BeforeNotify callback
 * registered in Init reads that field and attaches it to the user as Message, together with the
 * user name and the app and system metadata. If creating the client throws, the exception is
 * logged, the issue is dropped and the next report tries again.
 */
using LorsaRa.Common;
using LorsaRa.Common.Bugs;
using System;
using System.Collections.Generic;

namespace AlvoNor.Core.Bugs
{
    public class BugSnagIssueReporter : IssueReporter
    {
        private string _issueMessage;
        private Bugsnag.Client _bugsnagClient;

        public override void ReportIssue(Issue issue)
        {
            if (this._bugsnagClient == null)
            {
                try { this.Init(); }
                catch (Exception ex)
                {
                    ApplicationLog.Instance.AddException(ex);
                }
            }
            if (this._bugsnagClient == null)
                return;

            // This must be set before Notify, because BeforeNotifyBug reads the field while Notify
            // builds the report; the value then stays until the next issue overwrites it.
            this._issueMessage = issue.Description;
            this._bugsnagClient.Notify(issue.Exception);
        }

        private void Init()
        {
            var configuration = new Bugsnag.Configuration("YOUR_BUGSNAG_API_KEY");
            configuration.Proxy = AlvoNor.Core.DeploymentManager.Instance.Proxy;
            // Unhandled errors reach this reporter from AppInitialization; Bugsnag's own handlers
            // would send them twice.
            configuration.AutoNotify = false;
            configuration.NotifyReleaseStages = new string[] { "development", "production" };
            configuration.AppVersion = DeploymentManager.Instance.VentiCADVersion.ToString();
            // Beta builds report under the development stage and all other builds under
            // production; both stages are in NotifyReleaseStages, so reports from either kind of
            // build are sent.
            if (AlvoNor.Core.DeploymentManager.Instance.IsBeta())
                configuration.ReleaseStage = "development";
            else
                configuration.ReleaseStage = "production";

            this._bugsnagClient = new Bugsnag.Client(configuration);
            this._bugsnagClient.SessionTracking.CreateSession();
            this._bugsnagClient.BeforeNotify(BeforeNotifyBug);
        }

        private void BeforeNotifyBug(Bugsnag.Payload.Report report)
        {
            var ev = report.Event;
            // The null-conditional covers a missing DeploymentManager instance, and together with
            // the empty check it makes the user name fall back to Unknown.
            var userName = AlvoNor.Core.DeploymentManager.Instance?.UserName;
            if (String.IsNullOrEmpty(userName))
                userName = "Unknown";
            ev.User = new Bugsnag.Payload.User() { Name = userName };
            if (!String.IsNullOrEmpty(this._issueMessage))
                ev.User["Message"] = this._issueMessage;

            FillMetadata(this.AppInfo, ev.App);
            FillMetadata(this.SystemInfo, ev.Device);
        }

        /// <summary>
        /// Writes nothing when either argument is null; otherwise it overwrites any existing
        /// entries under these keys.
        /// </summary>
        public static void FillMetadata(AppInfo appInfo, Dictionary<string, object> metadata)
        {
            if (appInfo == null || metadata == null)
                return;
            metadata["App Version"] = appInfo.Version;
            metadata["User name"] = DeploymentManager.Instance.UserName;
        }

        /// <summary>
        /// Processor count is stored as a string, and the memory and platform values are formatted
        /// by Helper rather than stored raw.
        /// </summary>
        public static void FillMetadata(SystemInfo systemInfo, Dictionary<string, object> metadata)
        {
            if (systemInfo == null || metadata == null)
                return;
            metadata["OS Version"] = systemInfo.OSInfo.Version;
            metadata["OS Culture"] = systemInfo.OSInfo.Culture;
            metadata["Platform"] = LorsaRa.Common.Bugs.Helper.PlatformString(systemInfo.OSInfo.Is64Bit);
            metadata["Processor count"] = systemInfo.ProcessorCount.ToString();
            metadata["Available memory"] = LorsaRa.Common.Bugs.Helper.MegaBytesString(systemInfo.AvailableMemory);
            metadata["Total memory"] = LorsaRa.Common.Bugs.Helper.MegaBytesString(systemInfo.TotalMemory);
            metadata["Installed Frameworks"] = systemInfo.InstalledFrameworks;
        }
    }
}
