using System;

namespace LorsaRa.Common.Bugs
{
    /// <summary>
    /// One fault to report: the exception and what the user or the program said about it.
    /// </summary>
    public class Issue
    {
        public Issue(Exception exception, string description = null)
        {
            Exception = exception;
            Description = description;
        }

        public Exception Exception { get; }

        public string Description { get; }
    }
}
