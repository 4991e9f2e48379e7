/*
 * Tests the frame base class through the floating frame, using a client that records each callback
 * as a string. One test checks that a shown frame reports moves only while notification is
 * enabled. The other checks that Close hides the frame without disposing it, reports closing once,
 * and keeps it hidden until StayHidden is cleared.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Intuit.Jalrato.Map.HelpSystem.HelpInterfaces;
using Intuit.Jalrato.Map.HelpSystem.HelpViewerPlugin.Frames;
using Xunit;

// Mono's Windows Forms crashes when forms are made on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intuit.Jalrato.Map.HelpSystem.Tests
{
    public class FrameTests
    {
        /// <summary>
        /// Formats each call as text so the tests compare exact strings; the bool prints as False
        /// or True.
        /// </summary>
        private class RecordingClient : IHelpSystemClient
        {
            public readonly List<string> Calls = new List<string>();

            public void ViewerPositionChanged(int x, int y, int width, int height, FrameWindowState state, bool slide)
            {
                Calls.Add(string.Format("moved {0},{1},{2},{3} {4} {5}", x, y, width, height, state, slide));
            }

            public void ViewerClosed()
            {
                Calls.Add("closed");
            }
        }

        [Fact]
        public void ShownFrameReportsMovesOnlyWhileNotificationIsEnabled()
        {
            RecordingClient client = new RecordingClient();
            // A manual start position keeps the given Bounds when the frame is shown; the default
            // placement would move it.
            using (FloatingViewerFrame frame = new FloatingViewerFrame { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(10, 20, 500, 400) })
            {
                frame.Show();
                // The client is attached after Show, so the moves and resizes that showing causes
                // are not recorded.
                frame.HelpSystemClient = client;

                // Only the location changes, so the size stays 500x400; Contains allows for other
                // callbacks besides this one.
                frame.Location = new Point(30, 40);
                Assert.Contains("moved 30,40,500,400 FrameWindowState_Normal False", client.Calls);

                client.Calls.Clear();
                frame.DisableClientNotification = true;
                // Changing place and size raises both OnMove and OnResize, and with notification
                // disabled neither reaches the client.
                frame.Bounds = new Rectangle(50, 60, 540, 440);
                Assert.Empty(client.Calls);
            }
        }

        [Fact]
        public void ClosingHidesTheFrameUntilStayHiddenIsCleared()
        {
            RecordingClient client = new RecordingClient();
            using (FloatingViewerFrame frame = new FloatingViewerFrame())
            {
                frame.Show();
                frame.HelpSystemClient = client;

                // Close reaches OnFormClosing as a user close, so the close is cancelled,
                // StayHidden is set and the frame hidden, and the client gets exactly one
                // ViewerClosed.
                frame.Close();
                Assert.False(frame.Visible);
                Assert.False(frame.IsDisposed);
                Assert.Equal(new[] { "closed" }, client.Calls);

                // Setting Visible goes through SetVisibleCore, which keeps the frame hidden while
                // StayHidden is true.
                frame.Visible = true;
                Assert.False(frame.Visible);

                frame.StayHidden = false;
                frame.Visible = true;
                Assert.True(frame.Visible);
            }
        }
    }
}
