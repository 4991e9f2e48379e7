using System;
using System.Drawing;
using System.Windows.Forms;
using Intuit.Jalrato.Map.HelpSystem.HelpInterfaces;
using Intuit.Jalrato.Map.HelpSystem.HelpUtilities;

namespace Intuit.Jalrato.Map.HelpSystem.HelpViewerPlugin.Frames
{
    /// <summary>
    /// The window that holds the help control. It tells its host's client about moves and closing,
    /// and closing only hides it, so that the viewer can show the same frame and control again.
    /// </summary>
    public abstract class ViewerFrameBase : Form
    {
        public IHelpSystemClient HelpSystemClient { get; set; }

        public IntPtr ClientsTopWindow { get; set; }

        public bool DisableClientNotification { get; set; }

        public bool InitializationNeeded { get; set; }

        /// <summary>
        /// Set when the frame is closed; while it is set the frame does not become visible.
        /// </summary>
        public bool StayHidden { get; set; }

        public IntPtr ClientsOwnerWindow
        {
            set { Win32.SetWindowLong(Handle, Win32.GWL_HWNDPARENT, value.ToInt32()); }
        }

        public abstract void ApplySkin();

        public void Minimize(int left, int top, int width, int height)
        {
            // The rectangle is set in the normal state, so it is what Restore brings back.
            WindowState = FormWindowState.Normal;
            Bounds = new Rectangle(left, top, width, height);
            WindowState = FormWindowState.Minimized;
        }

        public void Maximize(int left, int top, int width, int height)
        {
            MaximizedBounds = new Rectangle(left, top, width, height);
            WindowState = FormWindowState.Maximized;
        }

        public void Restore()
        {
            WindowState = FormWindowState.Normal;
        }

        public void BringToTop(bool activate)
        {
            // The host's top window goes right behind the frame.
            if (ClientsTopWindow != IntPtr.Zero)
            {
                Win32.SetWindowPos(ClientsTopWindow, Handle, 0, 0, 0, 0, Win32.SWP_NOMOVE | Win32.SWP_NOSIZE | Win32.SWP_NOACTIVATE);
            }

            if (activate)
            {
                Activate();
            }
        }

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            NotifyPositionChanged();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            NotifyPositionChanged();
        }

        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value && !StayHidden);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.Cancel)
            {
                return;
            }

            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                StayHidden = true;
                Hide();
            }

            if (HelpSystemClient != null)
            {
                HelpSystemClient.ViewerClosed();
            }
        }

        private void NotifyPositionChanged()
        {
            if (HelpSystemClient != null && !DisableClientNotification)
            {
                HelpSystemClient.ViewerPositionChanged(Left, Top, Width, Height, (FrameWindowState)WindowState, false);
            }
        }
    }
}
