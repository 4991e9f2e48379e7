// Stand-in for the native browser shell that renders the help page: a plain WPF control that shows
// the product data and bookmark it was handed, and a Close button. See the README.
using System;
using System.Windows.Controls;
using Intuit.Jalrato.Map.HelpSystem.QBHelpNativeShell.Interfaces;

namespace Intuit.Jalrato.Map.HelpSystem.QBHelpNativeShell
{
    public class QBHelpLogic
    {
        public event EventHandler QBHelpCloseEvent;

        internal void RaiseClose()
        {
            QBHelpCloseEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    public abstract class AppShellHelperBase : IAppShellHelper
    {
        private readonly QBHelpLogic helpLogic = new QBHelpLogic();
        private UserControl helpControl;
        private TextBlock helpText;
        private string productData = string.Empty;
        private string bookMark = string.Empty;

        public object[] Options { get; protected set; }

        public QBHelpLogic GetQBHelpLogicInstance()
        {
            return helpLogic;
        }

        public void GetHelpPluginControl(IntPtr ownerWindow, out UserControl control)
        {
            if (helpControl == null)
            {
                Button closeButton = new Button { Content = "Close" };
                closeButton.Click += (sender, e) => helpLogic.RaiseClose();
                DockPanel.SetDock(closeButton, Dock.Bottom);
                helpText = new TextBlock();
                DockPanel panel = new DockPanel();
                panel.Children.Add(closeButton);
                panel.Children.Add(helpText);
                helpControl = new UserControl { Content = panel };
            }
            RefreshControl(helpControl);
            control = helpControl;
        }

        public void RefreshControl(UserControl control)
        {
            if (helpText != null)
            {
                helpText.Text = "Product data: " + productData + Environment.NewLine + "Bookmark: " + bookMark;
            }
        }

        public void SetQBProductData(string productData)
        {
            this.productData = productData;
        }

        public void NotifyContextChange(string productData)
        {
            SetQBProductData(productData);
            RefreshControl(helpControl);
        }

        public void SetBookMarkData(string bookMarkId, BookMarkType bookMarkType)
        {
            bookMark = bookMarkId + " (" + bookMarkType + ")";
        }

        public void GoToBookMark(string bookMarkId, BookMarkType bookMarkType)
        {
            SetBookMarkData(bookMarkId, bookMarkType);
            RefreshControl(helpControl);
        }
    }

    public class QBHelpNativeShellHelper : AppShellHelperBase
    {
        public void SetNativeShellOptions(int instanceId, string themeName, string themeVariant, bool configurable,
            bool allowBackNext, bool allowPin, int width, int height, int xPos, int yPos, bool allowFullScreen,
            bool allowSwitchWindow, bool allowAutoOpen, bool allowWidthIncrease, string extra)
        {
            Options = new object[] { instanceId, themeName, themeVariant, configurable, allowBackNext, allowPin, width, height,
                xPos, yPos, allowFullScreen, allowSwitchWindow, allowAutoOpen, allowWidthIncrease, extra };
        }
    }

    public class AppShellHelperV2 : AppShellHelperBase
    {
        public void SetBrowserCoreConfig(string appName, string logicName, bool configurable, string windowMode,
            string themeName, int width, int height, bool osborne)
        {
            Options = new object[] { appName, logicName, configurable, windowMode, themeName, width, height, osborne };
        }
    }
}
