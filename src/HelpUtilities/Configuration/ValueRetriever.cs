/*
 * Keeps named strings under one current-user registry key, reached through a single static
 * instance. Each call opens and disposes the key, so nothing is cached and a write shows in the
 * next read.
 */
using Microsoft.Win32;

namespace Intuit.Jalrato.Map.HelpSystem.HelpUtilities.Configuration
{
    /// <summary>
    /// The values that the host and the viewer share, kept under one current-user registry key.
    /// </summary>
    public class ValueRetriever
    {
        private const string KeyPath = @"Software\HelpViewerPlugin";
        private static readonly ValueRetriever sInstance = new ValueRetriever();

        public static ValueRetriever GetInstance()
        {
            return sInstance;
        }

        public string GetStringValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                // A missing key, a missing value and a non-string value such as a DWORD all read
                // as empty, so unset cannot be told from empty.
                return (key == null ? null : key.GetValue(name) as string) ?? string.Empty;
            }
        }

        public void UpdateStringValue(string name, string value)
        {
            // Creates the key on first use and opens it for writing.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
