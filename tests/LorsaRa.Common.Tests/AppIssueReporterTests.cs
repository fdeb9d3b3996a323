/*
 * Tests IssueReporter's log-and-send path with a subclass that records calls and can be told to
 * throw. SendingReport is raised before ReportIssue, so a handler can attach system information
 * that the report then carries. A failing send is written to ApplicationLog.Instance instead of
 * being thrown to the caller.
 */
using System;
using System.Collections.Generic;
using LorsaRa.Common.Bugs;

namespace LorsaRa.Common.Tests
{
    public class AppIssueReporterTests
    {
        private class RecordingReporter : IssueReporter
        {
            public List<string> Events { get; } = new List<string>();
            public Issue Reported { get; private set; }
            public bool Fail { get; set; }

            /// <summary>
            /// When Fail is set, this throws before recording anything, the way a send with no
            /// network would.
            /// </summary>
            public override void ReportIssue(Issue issue)
            {
                if (Fail)
                {
                    throw new InvalidOperationException("no network");
                }
                Events.Add("report");
                Reported = issue;
            }
        }

        [Fact]
        public async Task AddToLogAndSendReportAsync_AsksForSystemInfoThenReportsTheIssue()
        {
            var reporter = new RecordingReporter();
            // The handler adds "sending" and sets SystemInfo, so the expected order "sending",
            // "report" shows the event comes before ReportIssue.
            reporter.SendingReport += (s, e) =>
            {
                reporter.Events.Add("sending");
                reporter.SystemInfo = new SystemInfo(".NET 10");
            };
            var exception = new InvalidOperationException("printing failed");

            await reporter.AddToLogAndSendReportAsync(exception, "while printing");

            Assert.Equal(new[] { "sending", "report" }, reporter.Events);
            Assert.Same(exception, reporter.Reported.Exception);
            Assert.Equal("while printing", reporter.Reported.Description);
            Assert.Equal(".NET 10", reporter.SystemInfo.InstalledFrameworks);
        }

        [Fact]
        public async Task AddToLogAndSendReportAsync_AFailingSendIsLoggedNotThrown()
        {
            var reporter = new RecordingReporter { Fail = true };

            // Awaiting must not throw. The "no network" message must instead appear among the
            // shared application log's entries.
            await reporter.AddToLogAndSendReportAsync(new Exception("first"));

            Assert.Contains(ApplicationLog.Instance.Entries, e => e.Contains("no network"));
        }
    }
}
