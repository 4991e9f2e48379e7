/*
 * Shows a modal warning box titled Help with only an OK button, and blocks until it is dismissed.
 */
using System.Windows.Forms;

namespace Intuit.Jalrato.Map.HelpSystem.HelpUtilities
{
    public static class UserMessage
    {
        public static void ShowWarningBox(string message)
        {
            MessageBox.Show(message, "Help", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
