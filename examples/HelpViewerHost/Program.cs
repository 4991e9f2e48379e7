/*
 * Stores the values the viewer reads in the current-user registry, then creates a Viewer, attaches
 * a console client, shows the viewer and sends it a topic, a hap id and a position. It then blocks
 * until the client hears that the viewer closed, shuts the viewer down and ends the process. The
 * registry values outlast the process, so each run overwrites those of the last.
 */
using System;
using System.Threading;
using Intuit.Jalrato.Map.HelpSystem.HelpInterfaces;
using Intuit.Jalrato.Map.HelpSystem.HelpUtilities.Configuration;
using Intuit.Jalrato.Map.HelpSystem.HelpViewerPlugin;

namespace HelpViewerHost
{
    /// <summary>
    /// Example host: hands the viewer its values, drives it through its public methods, and prints
    /// what its client hears until the viewer is closed. The first argument 1 picks the V1 shell.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Prints each callback and signals Closed when the viewer reports closing, so the main
        /// thread can stop waiting.
        /// </summary>
        class ConsoleClient : IHelpSystemClient
        {
            /// <summary>
            /// Starts unset and stays set once set, so WaitOne still returns if ViewerClosed runs
            /// before the wait begins.
            /// </summary>
            public readonly ManualResetEvent Closed = new ManualResetEvent(false);

            public void ViewerPositionChanged(int x, int y, int width, int height, FrameWindowState state, bool slide)
            {
                Console.WriteLine("ViewerPositionChanged {0},{1} {2}x{3} {4} slide={5}", x, y, width, height, state, slide);
            }

            public void ViewerClosed()
            {
                Console.WriteLine("ViewerClosed");
                Closed.Set();
            }
        }

        static void Main(string[] args)
        {
            ValueRetriever values = ValueRetriever.GetInstance();
            // Only an exact first argument "1" stores "1"; no argument, or anything else such as
            // "2", stores "0".
            values.UpdateStringValue("SelfHelpV1State", args.Length > 0 && args[0] == "1" ? "1" : "0");
            values.UpdateStringValue("ContextID", "HAP_CREATE_INVOICE");
            values.UpdateStringValue("QBProductData", "{\"productName\":\"Example Books\",\"productVersion\":\"28.0\",\"edition\":\"Pro\"}");
            values.UpdateStringValue("LicenseCodeNumber", "0000-0000-0000-000");
            // The text is stored exactly as written, entity and asterisk included; nothing here
            // decodes or escapes it.
            values.UpdateStringValue("TopicID", "Send&amp;track invoices *");
            RunViewer();
        }

        static void RunViewer()
        {
            Viewer viewer = new Viewer();
            ConsoleClient client = new ConsoleClient();
            viewer.SetClient(client, IntPtr.Zero);
            viewer.SetFrameStyle();
            viewer.SetPanelLayout();
            viewer.SetVisible(true);
            viewer.SelectTopic("HAP_RECEIVE_PAYMENT");
            // Format "B" gives a fresh GUID in braces, so every run sends a different string after
            // the hap id.
            viewer.SendHapId("HAP_ENTER_BILLS " + Guid.NewGuid().ToString("B"));
            viewer.SetSizeAndPosition(100, 80, 600, 700, 0, FrameWindowState.FrameWindowState_Normal);

            // Blocks until ViewerClosed sets the event; Environment.Exit then ends the process
            // even if foreground threads are still running.
            client.Closed.WaitOne();
            viewer.Shutdown();
            Environment.Exit(0);
        }
    }
}
