using System.Drawing;

namespace Intuit.Jalrato.Map.HelpSystem.HelpViewerPlugin.Frames
{
    /// <summary>
    /// The floating frame (FrameStyle.Floating): a window of its own beside the host's.
    /// </summary>
    public class FloatingViewerFrame : ViewerFrameBase
    {
        public override void ApplySkin()
        {
            Text = "Help";
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
        }
    }
}
