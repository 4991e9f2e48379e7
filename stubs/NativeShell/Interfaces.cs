// Stand-in for the native browser shell's interfaces: only what Viewer calls. See the README.
using System;
using System.Windows.Controls;

namespace Intuit.Jalrato.Map.HelpSystem.QBHelpNativeShell.Interfaces
{
    public enum BookMarkType { BookMarkType_HapID, BookMarkType_TopicID };

    public interface IAppShellHelper
    {
        QBHelpLogic GetQBHelpLogicInstance();
        void GetHelpPluginControl(IntPtr ownerWindow, out UserControl control);
        void RefreshControl(UserControl control);
        void SetQBProductData(string productData);
        void NotifyContextChange(string productData);
        void SetBookMarkData(string bookMarkId, BookMarkType bookMarkType);
        void GoToBookMark(string bookMarkId, BookMarkType bookMarkType);
    }
}
