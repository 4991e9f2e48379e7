/*
 * Builds a header from the four names once, then writes each reported exception after it to the
 * log.
 */
using System;
using Intuit.Jalrato.Map.HelpSystem.HelpUtilities.Logging;

namespace Intuit.Jalrato.Map.HelpSystem.HelpUtilities.CrashReporting
{
    /// <summary>
    /// Crash reports, written to the log: there is no crash server.
    /// </summary>
    public class HelpCrashReporting
    {
        private readonly string mReportHeader;

        public HelpCrashReporting(string application, string product, string version, string framework)
        {
            mReportHeader = "CRASH application=\"" + application + "\" product=\"" + product + "\" version=\"" + version + "\" framework=\"" + framework + "\" ";
        }

        public void SendUnhandledExceptionReport(Exception exception)
        {
            // Concatenation uses the exception's ToString, so its type, message, stack trace and
            // inner exceptions all go into one log entry.
            HelpLog.Write(mReportHeader + exception);
        }
    }
}
