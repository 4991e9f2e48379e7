/*
 * Names the display modes a frame can take, including none.
 */
namespace Intuit.Jalrato.Map.HelpSystem.HelpViewerPlugin
{
    public enum FrameStyle { None, Docked, Floating, Mini };
}
