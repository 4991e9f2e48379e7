/*
 * Asks the OS, through shcore, to set the process's DPI awareness and remembers whether that
 * failed, so later callers can check.
 */
using System;
using System.Runtime.InteropServices;

namespace Intuit.Jalrato.Map.HelpSystem.HelpUtilities
{
    public static class DPIHelper
    {
        /// <summary>
        /// The OS's PROCESS_DPI_AWARENESS values.
        /// </summary>
        public enum PROCESS_DPI_AWARENESS { Process_Per_Monitor_DPI_Aware = 2 };

        /// <summary>
        /// False until SetPerMonitorDpiAwareness runs, and each call overwrites it.
        /// </summary>
        private static bool sDPIException;

        [DllImport("shcore.dll")]
        private static extern int SetProcessDpiAwareness(PROCESS_DPI_AWARENESS value);

        /// <summary>
        /// When the awareness is already set, the OS returns an error HRESULT, so a second call
        /// also reads as a failure.
        /// </summary>
        public static void SetPerMonitorDpiAwareness(PROCESS_DPI_AWARENESS value)
        {
            try
            {
                // A failing HRESULT counts as a failure too.
                sDPIException = SetProcessDpiAwareness(value) != 0;
            }
            catch (Exception)
            {
                // On Windows without shcore.dll or this entry point the call throws, and the
                // failure is recorded instead of propagating.
                sDPIException = true;
            }
        }

        public static bool IsDPIException()
        {
            return sDPIException;
        }
    }
}
