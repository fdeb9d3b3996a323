/*
 * Checks that, once the program has started, two kinds of unhandled error reach the issue
 * reporter: a faulted task whose exception nobody observes, and an exception raised through the
 * app-domain unhandled-exception event. A recording reporter queues every reported exception. A
 * Program subclass installs itself as the instance and is initialised. Both errors are then
 * provoked and the queue is inspected.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using LorsaRa.Common.Bugs;

namespace LorsaRa.Common.Tests
{
    /// <summary>
    /// Once the program has started, errors that nothing handles reach its issue reporter.
    /// </summary>
    [Collection("AppInitialization")]
    public class UnhandledErrorTests
    {
        /// <summary>
        /// Collects the exception of each reported issue in a thread-safe queue, because the
        /// unobserved-task report arrives from the finalizer thread rather than the test thread.
        /// </summary>
        private class RecordingReporter : IssueReporter
        {
            public ConcurrentQueue<Exception> Reported { get; } = new ConcurrentQueue<Exception>();

            public override void ReportIssue(Issue issue) => Reported.Enqueue(issue.Exception);
        }

        private class Program : AppInitialization
        {
            public Program(IssueReporter reporter) : base(reporter) => Instance = this;
        }

        /// <summary>
        /// Kept out of line so that the task variable is out of reach once this method returns.
        /// Otherwise the faulted task could stay reachable, never be finalised, and its unobserved
        /// exception would never be raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LoseFaultedTask(Exception exception)
        {
            var task = Task.Run(new Action(() => throw exception));
            SpinWait.SpinUntil(() => task.IsCompleted);
        }

        [Fact]
        public void UnobservedTaskAndAppDomainErrors_ReachTheIssueReporter()
        {
            var reporter = new RecordingReporter();
            new Program(reporter).Init();
            var lost = new InvalidOperationException("lost in a task");
            var fatal = new InvalidOperationException("fatal");

            LoseFaultedTask(lost);
            ExceptionHandling.RaiseAppDomainUnhandledExceptionEvent(fatal);

            // The app-domain error is reported as the very same exception object.
            Assert.Contains(fatal, reporter.Reported);
            // The task's exception surfaces only after the task is collected and finalised, so
            // collection is forced again and again for up to ten seconds. The lost exception then
            // arrives wrapped as the inner exception of the report.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return reporter.Reported.Any(e => e.InnerException == lost);
            }, 10000));
        }
    }
}
