/*
 * Declares a COM-imported interface, matched by its GUID, through which a viewer's frame moves,
 * resizes and closing are signalled.
 */
namespace Intuit.Jalrato.Map.HelpSystem.HelpInterfaces {
  using System;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  
  [ComImport()]
  [Guid("36A0E90B-96BA-4F38-B32B-83AFAB4DE75E")]
  public interface IHelpSystemClient {
    
    /// <summary>
    /// Dispatch IDs 2 and 3 fix how late-bound COM callers address each method.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    void ViewerPositionChanged([In] int x, [In] int y, [In] int width, [In] int height, [In] FrameWindowState state, [In] bool slide);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(3)]
    void ViewerClosed();
  }
}
