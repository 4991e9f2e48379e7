namespace Intuit.Jalrato.Map.HelpSystem.HelpInterfaces {
  
  /// <summary>
  /// The viewer frame's window state as the host sees it; the order is that of FormWindowState.
  /// </summary>
  public enum FrameWindowState {
    
    FrameWindowState_Normal,
    
    FrameWindowState_Minimized,
    
    FrameWindowState_Maximized,
  }
}
