// Stand-in for the native browser shell's frame sizes: only the members that Viewer casts. See the README.
namespace Intuit.Jalrato.Map.HelpSystem.QBHelpNativeShell.Utils
{
    public enum FrameWidth { LeftPosition = 0, MinWidth = 485 };

    public enum FrameHeight { TopPosition = 0, MinHeight = 600 };
}
