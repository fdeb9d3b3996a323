using System;

namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// Ends the running program.
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// Shuts the application down (its Exit handlers run) when <paramref name="shutdownApplication"/>,
        /// else ends the process at once.
        /// </summary>
        public static void CloseCurrentProcess(bool shutdownApplication)
        {
            var application = System.Windows.Application.Current;
            if (shutdownApplication && application != null)
            {
                application.Shutdown();
            }
            else
            {
                Environment.Exit(0);
            }
        }
    }
}
