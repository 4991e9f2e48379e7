/*
 * Appends timestamped lines to one file in the temp folder, with a lock so that lines from
 * concurrent writers in this process do not interleave.
 */
using System;
using System.IO;

namespace Intuit.Jalrato.Map.HelpSystem.HelpUtilities.Logging
{
    /// <summary>
    /// The viewer's one log file, HelpViewerPlugin.log in the user's temp folder.
    /// </summary>
    public static class HelpLog
    {
        /// <summary>
        /// Computed once, when the type is first used.
        /// </summary>
        private static readonly string sLogPath = Path.Combine(Path.GetTempPath(), "HelpViewerPlugin.log");
        private static readonly object sLock = new object();

        public static void LogError(string message)
        {
            Write("ERROR " + message);
        }

        internal static void Write(string line)
        {
            lock (sLock)
            {
                // Opens, creates if needed and closes the file for every line, and lets its
                // exceptions reach the caller; the stamp is local time to the millisecond.
                File.AppendAllText(sLogPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + line + Environment.NewLine);
            }
        }
    }
}
