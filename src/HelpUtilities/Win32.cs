/*
 * Declares the user32 calls and constants used to set a window's owner, change its Z order and
 * post messages.
 */
using System;
using System.Runtime.InteropServices;

namespace Intuit.Jalrato.Map.HelpSystem.HelpUtilities
{
    public static class Win32
    {
        /// <summary>
        /// With SetWindowLong, index -8 sets a top-level window's owner.
        /// </summary>
        public const int GWL_HWNDPARENT = -8;
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOMOVE = 0x0002;
        /// <summary>
        /// Flags combine by OR; with NOMOVE and NOSIZE, SetWindowPos changes only the Z order and
        /// ignores the position and size arguments.
        /// </summary>
        public const uint SWP_NOACTIVATE = 0x0010;

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);
    }
}
