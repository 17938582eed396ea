using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.UI;
using RvBatchTransmit.DataModels;

namespace App.CodeTables
{
    /// <summary>
    ///     Revit's main window: its handle, the add-in's subclass of it and the add-in's ribbon panel.
    /// </summary>
    public class MainWindowHook
    {
        /// <summary>
        /// Index passed to SetWindowLong that replaces the window procedure itself rather than a
        /// window attribute.
        /// </summary>
        private const int GwlWndProc = -4;
        private readonly BatchUtilities _session;
        /// <summary>
        /// Kept in a field so the delegate outlives the native function pointer made from it; if it
        /// were collected, the next message to Revit's window would call freed code.
        /// </summary>
        private readonly NativeMethods.WindowProc _windowProc;
        private nint _previousWindowProc;

        public MainWindowHook(BatchUtilities session)
        {
            _session = session;
            _windowProc = OnWindowMessage;
        }

        public IntPtr GetHandle() => _session.UiControlledApplication.MainWindowHandle;

        public void SetWindowSubclass()
        {
            // The old procedure is stored so messages can be forwarded to it and the subclass
            // undone later.
            _previousWindowProc = NativeMethods.SetWindowLong(_session.MainHandle, GwlWndProc, Marshal.GetFunctionPointerForDelegate(_windowProc));
        }

        public void RemoveWindowSubclass()
        {
            // Zero means no subclass is installed, so a second call, or a call before
            // SetWindowSubclass, does nothing.
            if (_previousWindowProc == 0) return;
            NativeMethods.SetWindowLong(_session.MainHandle, GwlWndProc, _previousWindowProc);
            _previousWindowProc = 0;
        }

        // Closes the add-in's window with Revit's main window.
        private nint OnWindowMessage(nint hWnd, uint msg, nint wParam, nint lParam)
        {
            if (msg == NativeMethods.WmClose) RvBatchTransmit.App.ActiveWindow?.Close();
            // Every message, WM_CLOSE included, still reaches Revit's own procedure, so Revit
            // closes as usual.
            return NativeMethods.CallWindowProc(_previousWindowProc, hWnd, msg, wParam, lParam);
        }

        public RibbonPanel CreateRibbonPanel(UIControlledApplication application)
        {
            const string tabName = "RvBatchTransmit";
            application.CreateRibbonTab(tabName);
            return application.CreateRibbonPanel(tabName, "Transmit");
        }
    }
}
