/*
 * Runs a hidden host form on its own STA thread and uses it to drive a floating help frame that
 * hosts a WPF browser control. The constructor starts that thread and blocks until the form's Load
 * handler signals. From then on each public method can check InvokeRequired and re-post itself to
 * that thread with Invoke or BeginInvoke. SetFrameStyle creates and positions the frame, and
 * SetPanelLayout fills it with a control from one of two shell helpers, chosen by a stored
 * setting. SelectTopic, SendHapId and SetSizeAndPosition steer the frame and control afterwards. A
 * static fatal-crash flag, set by the UI exception handler, makes most entry points return without
 * doing any work.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Intuit.Jalrato.Map.HelpSystem.HelpDataAccess.Manager;
using Intuit.Jalrato.Map.HelpSystem.HelpFileSystem;
using Intuit.Jalrato.Map.HelpSystem.HelpInterfaces;
using Intuit.Jalrato.Map.HelpSystem.HelpUtilities;
using Intuit.Jalrato.Map.HelpSystem.HelpUtilities.Configuration;
using Intuit.Jalrato.Map.HelpSystem.HelpUtilities.CrashReporting;
using Intuit.Jalrato.Map.HelpSystem.HelpUtilities.Logging;
using Intuit.Jalrato.Map.HelpSystem.HelpViewerPlugin.Frames;
using Intuit.Jalrato.Map.HelpSystem.QBHelpNativeShell;
using Intuit.Jalrato.Map.HelpSystem.QBHelpNativeShell.Interfaces;
using Intuit.Jalrato.Map.HelpSystem.QBHelpNativeShell.Utils;
using System.Windows.Forms.Integration;
using System.Windows.Controls;


namespace Intuit.Jalrato.Map.HelpSystem.HelpViewerPlugin
{

    [CLSCompliant(false)]
    public class  Viewer : Form
    {

        /// <summary>
        /// Each delegate matches the signature of one public method, so that method can wrap itself
        /// and be re-queued on the viewer thread when it is called from another thread.
        /// </summary>
        private delegate bool IsVisibleOrMinimizedDelegate();
        private delegate void QuickstartCloseDelegate();
        private delegate void ReleaseClientDelegate();
        private delegate void SelectTopicDelegate(string hapid);

        private delegate void SendHapIdDelegate(string hapId);
        private delegate void SetClientDelegate(IHelpSystemClient client, IntPtr hwndClientTop);
        private delegate bool SetFrameStyleDelegate();
        private delegate void SetOwnerWindowDelegate(IntPtr hwndOwner);
        private delegate bool SetPanelLayoutDelegate();
        private delegate void SetSizeAndPositionDelegate(int left, int top, int width, int height, int xLimitOffset, FrameWindowState state);
        private delegate void SetVisibleDelegate(bool show);
        private delegate void ShutdownDelegate();

        /// <summary>
        /// The thread that runs this form's message loop. The form's handle is created there, so
        /// InvokeRequired compares callers against this thread.
        /// </summary>
        private Thread mThread;
        private IntPtr ownerWindow = IntPtr.Zero;
        private System.Windows.Controls.UserControl browserControl = null;
        private string qbProductData = string.Empty;
        /// <summary>
        /// Restarted on every SetPanelLayout and stopped when the frame closes, so the reported
        /// session time counts from the last layout call, in milliseconds.
        /// </summary>
        private Stopwatch mStopWatch = new Stopwatch();
        /// <summary>
        /// Set when SetOIHSLaunchType hands a stored TopicID to the helper. The next SelectTopic
        /// call consumes it and does nothing else, so the same topic is not opened twice.
        /// </summary>
        private bool mPanelLayoutWasSet;
        /// <summary>
        /// Static, so it is shared by every Viewer in the process. It is created only by the first
        /// thread to reach ThreadProc.
        /// </summary>
        private static HelpCrashReporting sCrashReporting;
        /// <summary>
        /// Static as well, so once one viewer's UI thread fails, every instance skips the guarded
        /// entry points.
        /// </summary>
        private static bool sFatalCrash;
        private ViewerFrameBase mPluginViewerBase;
        private ElementHost wpfBrowserControl;
        private DockPanel mainDockPanel;
        private IAppShellHelper appShellHelper;
        /// <summary>
        /// Kept here because SetClient may arrive before the frame exists. SetFrameStyle copies
        /// this value and the window below into the frame when it creates it.
        /// </summary>
        private IHelpSystemClient mHelpSystemClient;        
        private IntPtr mClientsTopWindow = IntPtr.Zero;
        private string mTrackSelfHelpV1State = string.Empty;
        private IContainer components = null;
        /// <summary>
        /// Starts unsignaled. PluginViewer_Load sets it, which releases the constructor's wait.
        /// </summary>
        private ManualResetEvent mLoaded = new ManualResetEvent(false);

        public Viewer()
        {
            // InitializeComponent wires the Load handler before the thread starts. Without it the
            // signal would never fire and the constructor would block forever.
            InitializeComponent();
            // The constructor waits until the form has loaded on its own thread. Before that
            // InvokeRequired is false, and calls would run on the caller's thread.
            StartThread();
            mLoaded.WaitOne();
        }

        /// <summary>
        /// Body of the viewer thread. It installs exception handling and crash reporting, adds the
        /// message filter, and then runs this form's message loop until the form closes.
        /// </summary>
        private void ThreadProc()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.ThreadException += new ThreadExceptionEventHandler(Application_UIThreadException);
                // CatchException sends exceptions raised on this thread's message loop to the
                // ThreadException handler instead of letting them end the process directly.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                // This handler covers the whole AppDomain, so exceptions on any thread that
                // nothing else caught also reach crash reporting.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Application_UnhandledThreadException);
                string application = "QBHelp";
                string applicationVersion = "28.0";
                string framework = "R17";

                if (sCrashReporting == null)
                {
                    sCrashReporting = new HelpCrashReporting(application, application, applicationVersion, framework);
                }
                // The filter applies only to the message loop started on the next line, that is,
                // only to this thread.
                Application.AddMessageFilter(new CustomMessageFilter());
                // Blocks until the form closes. Loading the form here fires PluginViewer_Load,
                // which is what releases the constructor.
                Application.Run(this);
            }
            catch
            {
                throw;
            }
        }

        private void StartThread()
        {
            mThread = new Thread(new ThreadStart(ThreadProc));
            mThread.Name = "PluginViewer";
            // STA is required for Windows Forms and for the WPF control hosted through
            // ElementHost.
            mThread.SetApartmentState(ApartmentState.STA);
            mThread.Start();
        }

        /// <summary>
        /// Handles exceptions from this thread's message loop. It shows a warning for two exception
        /// types, sends a report and ends the process with exit code 0.
        /// </summary>
        private void Application_UIThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Set first, so that calls already queued with BeginInvoke hit their guard if they run
            // before the process exits.
            sFatalCrash = true;

            // GetType compared with typeof matches only that exact type, so subclasses of these
            // exceptions get no warning box and are only reported.
            if (e.Exception.GetType() == typeof(FileSysAccessException))
            {
                UserMessage.ShowWarningBox("QuickBooks Help cannot open because of some of its program files are missing or corrupted.\n\nTo fix this problem and get the most current QuickBooks files, download the latest QuickBooks update.");
            }

            if (e.Exception.GetType() == typeof(DataAccessManagerSerializationException))
            {
                UserMessage.ShowWarningBox("QuickBooks Help cannot open because of some of its program files are missing or corrupted.\n\nTo fix this problem and get the most current QuickBooks files, download the latest QuickBooks update.");
            }

            sCrashReporting.SendUnhandledExceptionReport(e.Exception);
            Environment.Exit(0);
        }

        /// <summary>
        /// Unlike the UI handler, this one shows no message and does not set the fatal flag. It
        /// reports the exception and exits.
        /// </summary>
        private void Application_UnhandledThreadException(object sender, UnhandledExceptionEventArgs e)
        {
            sCrashReporting.SendUnhandledExceptionReport((Exception)e.ExceptionObject);
            Environment.Exit(0);
        }

        /// <summary>
        /// Stores the client and its top window. If the frame already has a handle, it pushes both
        /// into the frame and brings the frame to the top. Otherwise SetFrameStyle applies them
        /// later.
        /// </summary>
        [CLSCompliant(false)]
        public void SetClient(IHelpSystemClient client, IntPtr hwndClientTop)
        {
            if (sFatalCrash)
            {
                return;
            }

            if (InvokeRequired)
            {
                SetClientDelegate setClient = new SetClientDelegate(SetClient);
                // BeginInvoke returns at once, so the caller does not wait for the client to be
                // applied.
                BeginInvoke(setClient, new object[] { client, hwndClientTop });
                return;
            }

            this.mHelpSystemClient = client;
            this.mClientsTopWindow = hwndClientTop;

            if (mPluginViewerBase != null && mPluginViewerBase.Handle != IntPtr.Zero)
            {
                mPluginViewerBase.HelpSystemClient = client;
                mPluginViewerBase.ClientsTopWindow = hwndClientTop;
                mPluginViewerBase.BringToTop(false);
            }
        }

        /// <summary>
        /// Runs synchronously through Invoke, so the frame no longer refers to the client by the
        /// time this returns. The stored mHelpSystemClient is left as it is.
        /// </summary>
        public void ReleaseClient()
        {
            if (InvokeRequired)
            {
                ReleaseClientDelegate releaseClient = new ReleaseClientDelegate(ReleaseClient);
                Invoke(releaseClient);
                return;
            }

            if (mPluginViewerBase != null)
            {
                mPluginViewerBase.HelpSystemClient = null;
            }
        }

        /// <summary>
        /// Opens a bookmark in the browser control. A trailing '*' marks a topic ID and anything
        /// else is treated as a HAP ID; the tracked event uses the same parsed values.
        /// </summary>
        public void SelectTopic(string hapid)
        {
            if (sFatalCrash || string.IsNullOrEmpty(hapid))
            {
                return;
            }

            if (InvokeRequired)
            {
                SelectTopicDelegate selectTopic = new SelectTopicDelegate(SelectTopic);
                BeginInvoke(selectTopic, new object[] { hapid });
                return;
            }

            try
            {
                // If panel layout was done, then no use for call to GotoBookMark()
                if (this.mPanelLayoutWasSet)
                {
                    // Clearing the flag here means only the first SelectTopic after a layout that
                    // carried a TopicID is skipped.
                    mPanelLayoutWasSet = false; // reset this flag
                    return;
                }

                // The browser control exists only after SetPanelLayout has built it, so earlier
                // calls are dropped silently.
                if (browserControl != null)
                {
                    string topicId = GetTopicIdFromHapId(hapid);
                    BookMarkType bookmarkType = GetBookMarkType(hapid);
                    HelpTracking.TrackingInstance.DoTracking("IHApplicationLaunchedEvent", this.mTrackSelfHelpV1State + " BookMarkID=\"" + topicId + "\" BookMarkType=\"" + bookmarkType + "\"");
                    appShellHelper.GoToBookMark(topicId, bookmarkType);
                }
            }
            catch (Exception ex)
            {
                HelpTracking.TrackingInstance.LogError("OIHSError", "Exception in HelpViewerPlugin.Viewer.SelectTopic()" + ex.Message);
            }
        }

        /// <summary>
        /// Applies a position, size and window state requested by the client. The work runs on the
        /// viewer thread and is bracketed by DisableClientNotification.
        /// </summary>
        public void SetSizeAndPosition(int left, int top, int width, int height, int xLimitOffset, FrameWindowState state)
        {
            if (sFatalCrash)
            {
                return;
            }

            if (InvokeRequired)
            {
                SetSizeAndPositionDelegate setSizeAndPosition = new SetSizeAndPositionDelegate(SetSizeAndPosition);

                // When the frame is visible, the caller blocks until the new bounds are applied.
                // When it is hidden, the request is only queued.
                if (mPluginViewerBase != null && mPluginViewerBase.Visible)
                {
                    Invoke(setSizeAndPosition, new object[] { left, top, width, height, xLimitOffset, state });
                }
                else
                {
                    BeginInvoke(setSizeAndPosition, new object[] { left, top, width, height, xLimitOffset, state });
                }

                return;
            }

            if (mPluginViewerBase != null)
            {
                mPluginViewerBase.DisableClientNotification = true;

                switch (state)
                {
                    case FrameWindowState.FrameWindowState_Minimized:
                        mPluginViewerBase.Minimize(left, top, width, height);
                        break;
                    case FrameWindowState.FrameWindowState_Maximized:
                        // Read before Maximize, because Maximize changes WindowState and the check
                        // would then always be false.
                        bool bRedraw = (mPluginViewerBase.WindowState == FormWindowState.Minimized);
                        mPluginViewerBase.Maximize(left, top, width, height);
                        if (bRedraw)
                        {
                            Win32.PostMessage(mPluginViewerBase.Handle, 134u, IntPtr.Zero, IntPtr.Zero);
                        }
                        break;
                    case FrameWindowState.FrameWindowState_Normal:
                        bool bNeedResize = false;
                        bool bNeedMove = false;
                        // A frame that is minimized and hidden is made visible before Restore, so
                        // it comes back on screen instead of being restored while hidden.
                        if (mPluginViewerBase.WindowState == FormWindowState.Minimized && !mPluginViewerBase.Visible)
                        {
                            mPluginViewerBase.Visible = true;
                        }
                        mPluginViewerBase.Restore();
                        // Compared after Restore, because restoring can change the bounds.
                        // SetWindowPos is called only when the position or the size differs.
                        if ((mPluginViewerBase.Left != left || mPluginViewerBase.Top != top))
                        {
                            bNeedMove = true;
                        }
                        if ((mPluginViewerBase.Width != width || mPluginViewerBase.Height != height))
                        {
                            bNeedResize = true;
                        }
                        if (bNeedMove || bNeedResize)
                        {
                            Win32.SetWindowPos(
                                mPluginViewerBase.Handle,
                                IntPtr.Zero,
                                left,
                                top,
                                width,
                                height,
                                84u);
                        }
                        break;
                }

                mPluginViewerBase.DisableClientNotification = false;
            }
        }

        /// <summary>
        /// Runs when the frame closes. It stops the stopwatch, tracks the session length, and then
        /// raises this form's own FormClosing with the same arguments, so handlers on Viewer see
        /// the frame closing.
        /// </summary>
        private void mPluginViewerBase_FormClosing(object sender, FormClosingEventArgs e)
        {
            mStopWatch.Stop();
            string runTime = string.Format("{0}", mStopWatch.ElapsedMilliseconds);
            HelpTracking.TrackingInstance.DoTracking("IHApplicationClosedEvent", this.mTrackSelfHelpV1State + " PanelType=\"HelpViewerPlugin\" " + "QBHelpSessionTime=\"" + runTime + "\"");
            this.OnFormClosing(e);
        }

        /// <summary>
        /// Creates a new floating frame sized and placed from the primary screen's bounds. It
        /// always returns true, and when marshaled the queued call's result is discarded.
        /// </summary>
        public bool SetFrameStyle()
        {
            if (sFatalCrash)
            {
                return true; // return as FT WrapperClass expects a return
            }

            if (InvokeRequired)
            {
                SetFrameStyleDelegate setFrameStyle = new SetFrameStyleDelegate(SetFrameStyle);
                BeginInvoke(setFrameStyle);
            }
            else
            {
                // Allocate the floating viewer frame and set its style/position
                mPluginViewerBase = new FloatingViewerFrame();
                
                // Hooked on each new frame, so session tracking covers every frame this method
                // creates.
                mPluginViewerBase.FormClosing += new FormClosingEventHandler(mPluginViewerBase_FormClosing);
                

                double widthPercent = 25;
                double heightPercent = 80.5;
                double xLimitOffsetPercent = 10.5;
                double minLeftPercent = 60.0;

                int heightVal = Screen.PrimaryScreen.Bounds.Height;
                int widthVal = Screen.PrimaryScreen.Bounds.Width;
                // Worked example for a 1920x1080 screen: width is 480, so it is raised to 485;
                // height is 869; left is 1152 and top is 97. On a 1024x768 screen, width becomes
                // 485 minus 50, which is 435, and left uses 55 percent, giving 563.
                int width = Convert.ToInt32(widthVal * (widthPercent / 100.0));
                int height = Convert.ToInt32(heightVal * (heightPercent / 100.0));

                if (width < 485)
                {
                    width = 485;
                    if (widthVal < 1280)
                    {
                        minLeftPercent = 55.0;
                        width = width - 50;
                    }
                }
                
                
                // The minimum size equals the starting size, so the user can enlarge the frame but
                // not shrink it below its initial bounds.
                mPluginViewerBase.MinimumSize = new Size(width, height);
                mPluginViewerBase.Width = width;
                mPluginViewerBase.Height = height;
                mPluginViewerBase.FormBorderStyle = FormBorderStyle.Sizable;

                int left = Convert.ToInt32(widthVal * (minLeftPercent / 100.0));
                int top = Convert.ToInt32(heightVal * 0.09);
                int xLimitOffset = Convert.ToInt32(heightVal * (xLimitOffsetPercent / 100.0));

                mPluginViewerBase.Left = left;
                mPluginViewerBase.Top = top;// initial coordinates set
                // Manual start position keeps the Left and Top set above; without it the form
                // would choose its own position when shown.
                mPluginViewerBase.StartPosition = FormStartPosition.Manual;

                // Copies the client values that SetClient stored before any frame existed.
                if (mHelpSystemClient != null)
                {
                    this.mPluginViewerBase.HelpSystemClient = mHelpSystemClient;
                }

                if (mClientsTopWindow != IntPtr.Zero)
                {
                    mPluginViewerBase.ClientsTopWindow = mClientsTopWindow;
                }

                if (DPIHelper.IsDPIException())
                {
                    HelpTracking.TrackingInstance.LogError("OIHSError", "Exception in DPIHelper.SetPerMonitorDpiAwareness");
                }

            }

            return true; // return as FT WrapperClass expects a return
        }

        /// <summary>
        /// Builds the frame's content on first use, or after Shutdown, and otherwise refreshes the
        /// existing control with the current context. It always returns true to the caller;
        /// exceptions are logged and rethrown.
        /// </summary>
        public bool SetPanelLayout()
        {
            if (sFatalCrash)
            {
                return true; // return as FT WrapperClass expects a return
            }

            if (InvokeRequired)
            {
                SetPanelLayoutDelegate setPanelLayout = new SetPanelLayoutDelegate(SetPanelLayout);
                BeginInvoke(setPanelLayout);
            }
            else
            {
                try
                {
                    if (mPluginViewerBase == null)
                    {
                        // WE NEED SetPanelLayout() TO SET IT UP IF THIS CALL IS COMING FROM HelpDesktopPlugin() OR HelpButtonPlugin()
                        SetFrameStyle();
                    }

                    // Restarted here so the session time reported on close is measured from this
                    // call.
                    mStopWatch.Reset();
                    mStopWatch.Start();

                    if (mPluginViewerBase != null)
                    {
                        // Check if the panel was disposed off and if so re-create the objects and then return.
                        if (mainDockPanel == null || browserControl == null)
                        {

                            // Clears old children and pauses layout while the host and control are
                            // rebuilt. ResumeLayout below is reached only on the success path.
                            mPluginViewerBase.Controls.Clear();
                            mPluginViewerBase.SuspendLayout();

                            mainDockPanel = new DockPanel();

                            // A value of exactly "1" selects the native shell helper. Any other
                            // value, empty or missing, selects AppShellHelperV2, and each choice
                            // subscribes its own close handler.
                            string selfHelpV1State = ValueRetriever.GetInstance().GetStringValue("SelfHelpV1State");

                            if (!string.IsNullOrEmpty(selfHelpV1State) && selfHelpV1State.Equals("1"))
                            {
                                this.mTrackSelfHelpV1State = "SelfHelpV1State=\"1\"";
                                HelpTracking.TrackingInstance.DoTracking("IHApplicationLaunchedEvent", this.mTrackSelfHelpV1State + " PanelType=\"HelpViewerPlugin\"");

                                this.appShellHelper = new QBHelpNativeShellHelper();
                                (this.appShellHelper as QBHelpNativeShellHelper).SetNativeShellOptions(
                                1,                  //Let Desktop application pass the current instance ID.
                                                                              "QBHelp","",//Let Desktop application pass the current instance Theme Name.
                                false,              //Configurable false for HelpButton, true for SWT
                                false,               //Always allow Back and Next button,
                                true,               //Always allow Pin/Unpin button,
                                (int)FrameWidth.MinWidth,
                                (int)FrameHeight.MinHeight,
                                (int)FrameWidth.LeftPosition,     //xPos, HaveData
                                                                (int)FrameHeight.TopPosition,  //yPos, Haveadata
                                true,               //Always allow full screen button
                                true,               //Allow Switch to HelpButton Window
                                true,               //Allow Auto Open
                                true, //Allow the Site to increase the width when watermark is acctive
                                "");
                                appShellHelper.GetQBHelpLogicInstance().QBHelpCloseEvent += QbHelpLogic_QBHelpCloseEvent;
                            }
                            else
                            {
                                
                                this.mTrackSelfHelpV1State = "SelfHelpV1State=\"0\"";
                                HelpTracking.TrackingInstance.DoTracking("IHApplicationLaunchedEvent", this.mTrackSelfHelpV1State + " PanelType=\"HelpViewerPlugin\"");
                                
                                this.appShellHelper = new AppShellHelperV2();
                                (this.appShellHelper as AppShellHelperV2).SetBrowserCoreConfig(
                                    "qbdt-self-help-ui-v2",
                                    "QBHelpLogic",
                                    false,
                                    "MDI",// MDI, SDI
                                    "QBHelp",
                                    (int)FrameWidth.MinWidth,
                                    (int)FrameHeight.MinHeight,
                                    false//For Osborne
                                    );
                                appShellHelper.GetQBHelpLogicInstance().QBHelpCloseEvent += QbHelpLogic_QBHelpCloseEvent_V2;
                            }


                            // Product data and the launch bookmark are passed to the helper before
                            // GetHelpPluginControl creates the control.
                            string contextId = ValueRetriever.GetInstance().GetStringValue("ContextID");
                            if (!string.IsNullOrEmpty(contextId))
                            {
                                qbProductData = GetQBProductData(contextId);
                                appShellHelper.SetQBProductData(qbProductData);
                            }

                            this.SetOIHSLaunchType();
                                                        
                            // The WPF control is placed in a DockPanel, which an ElementHost
                            // docked to fill the frame carries into the WinForms frame.
                            appShellHelper.GetHelpPluginControl(ownerWindow, out browserControl);
                            mainDockPanel.Children.Add(browserControl);
                            
                            wpfBrowserControl = new ElementHost();
                            wpfBrowserControl.Dock = DockStyle.Fill;
                            wpfBrowserControl.Child = mainDockPanel;
                            
                            mPluginViewerBase.Controls.Add(wpfBrowserControl);
                            try
                            {
                                mPluginViewerBase.ApplySkin();
                            }
                            catch(Exception ex)
                            {
                                HelpTracking.TrackingInstance.LogError("OIHSError", "Exception in loading skin framework :" + ex.Message);
                                throw ex;
                            }
                            mPluginViewerBase.ResumeLayout();

                            // Returns here after a rebuild, so the refresh path below runs only
                            // when the panel and control already exist.
                            return true;
                        }
                    }

                    //handle updating the current Hap Id if we are updating the show using the same instance of the panel.
                    string contextId2 = ValueRetriever.GetInstance().GetStringValue("ContextID");
                    if (!string.IsNullOrEmpty(contextId2))
                    {
                        qbProductData = GetQBProductData(contextId2);
                        appShellHelper.SetQBProductData(qbProductData);
                    }

                    this.SetOIHSLaunchType();
                    appShellHelper.RefreshControl(browserControl);
                }
                catch (Exception ex)
                {
                    HelpTracking.TrackingInstance.LogError("OIHSError", "Exception in HelpViewerPlugin.Viewer.SetPanelLayout() :" + ex.Message);
                    throw ex;
                }
            }

            return true; // return as FT WrapperClass expects a return

        }

        //gracefully handles helplogic onload event that is send when you close from onload event for V1 behavior. 
        void QbHelpLogic_QBHelpCloseEvent(object sender, EventArgs e)
        {
            // Closing the frame raises its FormClosing, which tracks the session time through
            // mPluginViewerBase_FormClosing.
            mPluginViewerBase.Close();
        }

        /// <summary>
        /// Closes the frame on the browser control's dispatcher thread, which is the thread that
        /// created the control. Any failure is logged and not rethrown.
        /// </summary>
        void QbHelpLogic_QBHelpCloseEvent_V2(object sender, EventArgs e)
        {
            try
            {
                if (browserControl != null)
                {
                    browserControl.Dispatcher.Invoke(new Action(() =>
                    {
                        mPluginViewerBase.Close();
                    }));
                }
            }
            catch(Exception ex)
            {
                HelpLog.LogError("OIHS V2 Exception: QbHelpLogic_QBHelpCloseEvent_V2() -" + ex.ToString());
            }
        }

        /// <summary>
        /// Consumes a stored TopicID once. It hands the parsed bookmark to the helper, tracks it,
        /// sets mPanelLayoutWasSet and then clears the stored value so later layouts do not reopen
        /// it.
        /// </summary>
        private void SetOIHSLaunchType()
        {   
            string topicId = ValueRetriever.GetInstance().GetStringValue("TopicID");
            if (!string.IsNullOrEmpty(topicId))
            {
                mPanelLayoutWasSet = true;
                string parsedTopicId = GetTopicIdFromHapId(topicId);
                BookMarkType bookmarkType = GetBookMarkType(topicId);
                appShellHelper.SetBookMarkData(parsedTopicId, bookmarkType);
                HelpTracking.TrackingInstance.DoTracking("IHApplicationLaunchedEvent", this.mTrackSelfHelpV1State + " BookMarkID=\"" + parsedTopicId + "\" BookMarkType=\"" + bookmarkType + "\"");
                
                ValueRetriever.GetInstance().UpdateStringValue("TopicID", "");
            }                        
        }

        /// <summary>
        /// Shows or hides the frame on the viewer thread. Hiding marks the frame as needing
        /// initialization; showing invalidates it so it repaints.
        /// </summary>
        public void SetVisible(bool show)
        {
            if (InvokeRequired)
            {
                SetVisibleDelegate setVisible = new SetVisibleDelegate(SetVisible);
                BeginInvoke(setVisible, new object[] { show });
                return;
            }

            try
            {
                if ((mPluginViewerBase != null) && !((mPluginViewerBase.WindowState == FormWindowState.Minimized) || mPluginViewerBase.Visible))
                {
                    mPluginViewerBase.InitializationNeeded = true;
                }

                if ((mPluginViewerBase != null) && mPluginViewerBase.InitializationNeeded)
                {
                    mPluginViewerBase.InitializationNeeded = false;
                }

                // Set the visibility and set the visible refresh
                if (mPluginViewerBase != null)
                {
                    mPluginViewerBase.DisableClientNotification = true;
                    // StayHidden is cleared on every call, including hide calls.
                    mPluginViewerBase.StayHidden = false;

                    mPluginViewerBase.Visible = show;

                    if (show)
                    {
                        mPluginViewerBase.Invalidate();
                    }
                    else
                    {
                        mPluginViewerBase.InitializationNeeded = true;
                    }
                    mPluginViewerBase.DisableClientNotification = false;
                }
            } // end try
            catch (Exception e)
            {
                HelpTracking.TrackingInstance.LogError("OIHSError", "Exception in HelpViewerPlugin.Viewer.SetVisible()" + e.ToString());
                throw e;
            }
        }

        /// <summary>
        /// Returns false while no frame exists, without marshaling. Otherwise it uses a blocking
        /// Invoke so the caller gets the frame's current state.
        /// </summary>
        public bool IsVisibleOrMinimized()
        {
            if (mPluginViewerBase == null)
            {
                return false;
            }

            if (InvokeRequired)
            {
                IsVisibleOrMinimizedDelegate isVisibleOrMinimized = new IsVisibleOrMinimizedDelegate(IsVisibleOrMinimized);
                return (bool)Invoke(isVisibleOrMinimized);
            }

            return (mPluginViewerBase.WindowState == FormWindowState.Minimized || mPluginViewerBase.Visible);
        }

        /// <summary>
        /// Passes the client's owner window to the frame and brings the frame to the top. Calls
        /// made before the frame exists are dropped.
        /// </summary>
        public void SetOwnerWindow(IntPtr hwndOwner)
        {
            if (sFatalCrash)
            {
                return;
            }

            if (InvokeRequired)
            {
                SetOwnerWindowDelegate setOwnerWindow = new SetOwnerWindowDelegate(SetOwnerWindow);
                BeginInvoke(setOwnerWindow, new object[] { hwndOwner });
                return;
            }

            // Cross thread call - we aren't passing an HWND because we may not have the pointer
            //   and because it is cross thread (ViewerFrame must access the Win32 call).
            if (mPluginViewerBase != null)
            {
                mPluginViewerBase.ClientsOwnerWindow = hwndOwner;
                mPluginViewerBase.BringToTop(false);
            }
        }

        /// <summary>
        /// Builds the JSON sent to the browser control. It starts from the stored QBProductData
        /// JSON and adds screenId, presearchQuery and encryptedLicenseNumber. Dictionary.Add throws
        /// if the stored JSON already has one of these keys.
        /// </summary>
        string GetQBProductData(string hapId)
        {
            JavaScriptSerializer ser = new JavaScriptSerializer();
            var QBProductData = ValueRetriever.GetInstance().GetStringValue("QBProductData");
            var qbProductDataDictionary =
               ser.Deserialize<System.Collections.Generic.Dictionary<string, string>>(QBProductData);
            string presearchQuery = string.Empty;
            string encryptedLicenseNumber = string.Empty;

            // An ID ending in '*' is a topic: its decoded text becomes both the screenId and the
            // search query. Any other ID keeps its value as the screenId, and its title, looked up
            // from the data access manager, is the query. Empty input throws on the index.
            if (hapId[hapId.Length - 1] == '*')
            {
                hapId = GetTopicIdFromHapId(hapId);
                presearchQuery = hapId;
            }
            else
            {
                presearchQuery = DataAccessManager.GetTopicTitleFromHapId(hapId);
            }
            qbProductDataDictionary.Add("screenId", hapId);
            qbProductDataDictionary.Add("presearchQuery", presearchQuery);
            var licenseCodeNumber = ValueRetriever.GetInstance().GetStringValue("LicenseCodeNumber");
            encryptedLicenseNumber = Encryption.GetInstance().GetEncryptedLicenseNumber(licenseCodeNumber);
            qbProductDataDictionary.Add("encryptedLicenseNumber", encryptedLicenseNumber);
            HelpTracking.TrackingInstance.DoTracking("IHApplicationLaunchedEvent", this.mTrackSelfHelpV1State + " screenId=\"" + hapId + "\"" + " presearchQuery=\"" + presearchQuery + "\"");
            // The serialized string is what SendHapId compares with the last sent value to decide
            // whether anything changed.
            return ser.Serialize(qbProductDataDictionary);
        }

        string GetTopicIdFromHapId(string hapId)
        {
            // For "Some&amp;Topic *" this strips the '*' and the trailing space, then decodes HTML
            // entities, giving "Some&Topic". Input without a trailing '*' is returned unchanged.
            // Empty input throws on the index.
            if (hapId[hapId.Length - 1] == '*')
            {
                //Remove the last char 
                hapId = hapId.Remove(hapId.Length - 1);
                hapId = hapId.Trim();
                //Decode the hapId now if its a bookmark
                if (!string.IsNullOrEmpty(hapId))
                {
                    hapId = System.Web.HttpUtility.HtmlDecode(hapId);
                }
            }

            return hapId;
        }

        /// <summary>
        /// For "Foo *" this returns TopicID; for "HAP_X" it returns HapID. Empty input throws on
        /// the index.
        /// </summary>
        BookMarkType GetBookMarkType(string hapId)
        {
            if (hapId[hapId.Length - 1] == '*')
            {
                return BookMarkType.BookMarkType_TopicID;
            }

            return BookMarkType.BookMarkType_HapID;
        }

        /// <summary>
        /// Sends a new screen context to the browser control when the client reports a different
        /// HAP ID. IDs ending in '*' are ignored here.
        /// </summary>
        public void SendHapId(string hapId)
        {
            if (sFatalCrash || string.IsNullOrEmpty(hapId) || hapId[hapId.Length - 1] == '*')
            {
                return;
            }

            if (InvokeRequired)
            {
                SendHapIdDelegate sendHapId = new SendHapIdDelegate(SendHapId);
                BeginInvoke(sendHapId, new object[] { hapId });
                return;
            }

            try
            {
                //Trim off up-to'{'                                

                int indexOf = hapId.IndexOf('{');
                // Keeps the text before the character that precedes '{'. For "HAP_ABC {x}" the
                // brace is at index 8, so the result is "HAP_ABC", without the space.
                hapId = hapId.Substring(0, indexOf - 1);

                //Do nothing if HAP_NO_HAP_ID
                if (hapId.CompareTo("HAP_NO_HAP_ID") == 0)
                {
                    return;
                }

                //create new product data
                string updatedQBdata = GetQBProductData(hapId);

                //check in if data is actually different
                if (updatedQBdata == qbProductData)
                {
                    return;
                }

                if (browserControl != null)
                {
                    // qbProductData is updated only when the control exists and is notified, so
                    // the comparison above always uses the last data actually sent.
                    qbProductData = updatedQBdata;
                    appShellHelper.NotifyContextChange(qbProductData);
                }
            }
            catch (Exception e)
            {
                HelpTracking.TrackingInstance.LogError("OIHSError", "Exception in HelpViewerPlugin.Viewer.SendHapId() : " + e.Message);
            }
        }

        /// <summary>
        /// Closes the frame without disposing it, so its FormClosing tracking runs. Shutdown is
        /// what disposes the frame.
        /// </summary>
        public void QuickstartClose()
        {
            if (sFatalCrash)
            {
                return;
            }

            if (InvokeRequired)
            {
                QuickstartCloseDelegate quickstartClose = new QuickstartCloseDelegate(QuickstartClose);
                BeginInvoke(quickstartClose);
                return;
            }

            if (mPluginViewerBase != null)
            {
                mPluginViewerBase.Close();
            }
        }

        /// <summary>
        /// Disposes the frame on the viewer thread. It uses a blocking Invoke, so the frame is gone
        /// when the call returns, and it runs even after a fatal crash.
        /// </summary>
        public void Shutdown()
        {
            // We need to try and clean up the memory objects
            if (InvokeRequired)
            {
                ShutdownDelegate shutdown = new ShutdownDelegate(Shutdown);
                Invoke(shutdown);
                return;
            }

            if (mPluginViewerBase != null)
            {
                mPluginViewerBase.Dispose();
                mPluginViewerBase = null;
                // The next SetPanelLayout rebuilds the panel and control in the new frame.
                mainDockPanel = null;
                browserControl = null;
            }
        }
        private void PluginViewer_Load(object sender, EventArgs e)
        {
            // Runs on the viewer thread before the constructor is released, so the DPI mode is set
            // before SetFrameStyle creates any frame.
            DPIHelper.SetPerMonitorDpiAwareness(DPIHelper.PROCESS_DPI_AWARENESS.Process_Per_Monitor_DPI_Aware);
            // The host form stays hidden and out of the taskbar; the frame is the only window the
            // user sees.
            this.Visible = false;
            this.ShowInTaskbar = false;
            // Releases the constructor's WaitOne. The handle now exists on the viewer thread, so
            // InvokeRequired gives correct results.
            mLoaded.Set();
        }
        #region Windows Form Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is only disposed when not null and when called through Dispose, not from
            // the finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PluginViewer
            // 
            this.ClientSize = new System.Drawing.Size(384, 562);
            this.Name = "PluginViewer";
            this.Text = "PluginViewer";
            this.Load += new System.EventHandler(this.PluginViewer_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }


    /// <summary>
    /// Installed on the viewer thread's message loop. Returning true for the one matched message ID
    /// drops that message before it is dispatched, and every other message passes through.
    /// </summary>
    class CustomMessageFilter : System.Windows.Forms.IMessageFilter
    {
        public bool PreFilterMessage(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == 0x201A)
                return true;

            return false;
        }
    }
}
