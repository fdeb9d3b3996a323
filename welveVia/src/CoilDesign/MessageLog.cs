/*
 * Writes exception details or plain lines to a text file opened in append mode. It reports 0 on
 * success and 2 on any failure instead of throwing. LogException is static and needs no instance.
 * AppendLine needs an instance, whose string list is created in the constructor and emptied by
 * ClearEntries and the finalizer.
 */
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.IO;

namespace CoilDesign
{
    /// <summary>
    /// Writes exceptions and messages to log files
    /// </summary>
    class MessageLog
    {
        #region Data Members
        /// <summary>
        /// These are the return codes of both logging methods, so callers test the result instead
        /// of catching exceptions.
        /// </summary>
        const int success = 0;
        const int failure = 2;
        #endregion

        #region Constructors
        internal MessageLog()
        {
            _FileHandleMsgList = new List<string>();
        }
        /// <summary>
        /// The finalizer empties the message list when the object is collected.
        /// </summary>
        ~MessageLog()
        {
            //Clear message list
            ClearEntries();
        }
        #endregion

        #region API
        internal void ClearEntries()
        {
            _FileHandleMsgList.Clear();
        }
        List<string> _FileHandleMsgList;
        #endregion

        #region Public
        /// <summary>
        /// LogException
        /// </summary>
        internal static int LogException(Exception ex, string fileName)
        {
            try
            {
                DateTime now = DateTime.Now;  
                int year = now.Year;
                int month = now.Month;
                int day = now.Day;
                int hr = now.Hour;
                int min = now.Minute;
                int sec = now.Second;
                int msec = now.Millisecond;

                // Month is not zero-padded, but day, hour, minute and second are. Month 3, day 5
                // and 9:07:02 give year-3-05,09-07-02.
                string msg = year.ToString() + "-" +
                                    month.ToString() + "-" +
                                    day.ToString("00") + "," +
                                    hr.ToString("00") + "-" +
                                    min.ToString("00") + "-" +
                                    sec.ToString("00");

                // FileMode.Append creates the file if it is missing and writes at its end, so
                // earlier entries are kept.
                StreamWriter fhandle = new StreamWriter(File.Open(fileName, FileMode.Append));

                fhandle.WriteLine(msg);
                // The Type line holds ex.ToString(), which also includes the message and the stack
                // trace.
                fhandle.WriteLine("Type:\t\t" + ex.ToString());
                fhandle.WriteLine("Message:\t" + ex.Message);
                fhandle.WriteLine("StackTrace:\t" + ex.StackTrace);
                fhandle.Flush();
                fhandle.Close();
                return success;
            }
            catch (Exception)
            {
                // Any exception in the try block, including a null ex or an I/O error on the file,
                // becomes the failure code here.
                return failure;
            }
        }

        /// <summary>
        /// AppendLine
        /// </summary>
        internal int AppendLine(string msg, string fileName)
        {
            // The file is opened, written and closed on every call, so no handle is held between
            // calls and each line is flushed on its own.
            try
            {
                //Write
                StreamWriter fhandle = new StreamWriter(File.Open(fileName, FileMode.Append));
                fhandle.WriteLine(msg);
                fhandle.Flush();
                fhandle.Close();
                return success;
            }
            catch (Exception)
            {
                return failure;
            }
        }
        #endregion
    }
}
