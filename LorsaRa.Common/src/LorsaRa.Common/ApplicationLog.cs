using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LorsaRa.Common
{
    /// <summary>
    /// The program's log: entries and exceptions, kept in memory and appended to a text file in the
    /// user's local application-data folder, under the program's name.
    /// </summary>
    public class ApplicationLog
    {
        #region Fields

        private static ApplicationLog _instance;
        private readonly List<string> _entries = new List<string>();
        private readonly object _lock = new object();

        #endregion

        #region Properties

        public static ApplicationLog Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ApplicationLog();
                }
                return _instance;
            }
            set => _instance = value;
        }

        /// <summary>
        /// The file the entries are appended to; null keeps them in memory only, as in unit tests.
        /// </summary>
        public string FileName { get; set; } = ApplicationInfo.IsUnitTest
            ? null
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationInfo.Instance.Name ?? "LorsaRa", "Log.txt");

        /// <summary>
        /// The entries written since the start, oldest first.
        /// </summary>
        public IReadOnlyList<string> Entries
        {
            get
            {
                lock (_lock)
                {
                    return _entries.ToArray();
                }
            }
        }

        #endregion

        #region Methods

        public void AddEntry(string text)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text;
            lock (_lock)
            {
                _entries.Add(line);
                if (FileName != null)
                {
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                        File.AppendAllText(FileName, line + Environment.NewLine);
                    }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
            }
        }

        /// <summary>
        /// Adds "name: value" with the name padded to <paramref name="nameWidth"/> characters.
        /// </summary>
        public void AddEntry(string name, object value, int nameWidth)
        {
            AddEntry((name + ":").PadRight(nameWidth) + " " + value);
        }

        /// <summary>
        /// Adds the exception with its inner exceptions and stack traces.
        /// </summary>
        public void AddException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            StringBuilder text = new StringBuilder();
            for (Exception current = exception; current != null; current = current.InnerException)
            {
                text.AppendLine(current.GetType().FullName + ": " + current.Message);
                text.AppendLine(current.StackTrace);
            }
            AddEntry(text.ToString().TrimEnd());
        }

        #endregion
    }
}
