using System;
using System.IO;
using System.Runtime.InteropServices;
using App.CodeTables;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RvBatchTransmit.DataModels;

namespace x2b6cd9a69e21460b
{
    /// <summary>
    ///     Revit's main window: its handle, the add-in's subclass of it and the add-in's ribbon panel.
    /// </summary>
    public class MainWindowHook
    {
        private const int GwlWndProc = -4;
        private const uint WmClose = 0x10;
        private readonly BatchUtilities _session;
        private readonly NativeMethods.WindowProc _windowProc;
        private nint _previousWindowProc;

        public MainWindowHook(BatchUtilities session)
        {
            _session = session;
            _windowProc = OnWindowMessage;
        }

        public IntPtr IGetHandle() => _session.UiControlledApplication.MainWindowHandle;

        public void SetWindowSubclass()
        {
            _previousWindowProc = NativeMethods.SetWindowLong(_session.MainHandle, GwlWndProc, Marshal.GetFunctionPointerForDelegate(_windowProc));
        }

        public void RemoveWindowSubclass()
        {
            if (_previousWindowProc == 0) return;
            NativeMethods.SetWindowLong(_session.MainHandle, GwlWndProc, _previousWindowProc);
            _previousWindowProc = 0;
        }

        // Closes the add-in's window with Revit's main window.
        private nint OnWindowMessage(nint hWnd, uint msg, nint wParam, nint lParam)
        {
            if (msg == WmClose) RvBatchTransmit.App.ActiveWindow?.Close();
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

namespace x48f48d1623759550
{
    /// <summary>
    ///     Writes the add-in's exceptions to its error log, and shows them when asked.
    /// </summary>
    public class ExceptionForm
    {
        private static readonly object _sync = new object();
        private readonly BatchUtilities _session;

        public ExceptionForm(BatchUtilities session)
        {
            _session = session;
        }

        public void Catch(Exception ex, string information, bool show)
        {
            lock (_sync)
            {
                File.AppendAllText(Path.Combine(_session.i, _session.ExeName + ".log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {information}\n{ex}\n\n");
            }

            if (show) TaskDialog.Show(_session.ExeName, ex.Message + "\n" + information);
        }
    }
}

namespace qa
{
    /// <summary>
    ///     Loads a family over the one in the project, keeping the project's parameter values.
    /// </summary>
    public class FamilyLoadOptions : IFamilyLoadOptions
    {
        public bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
        {
            overwriteParameterValues = false;
            return true;
        }

        public bool OnSharedFamilyFound(Family sharedFamily, bool familyInUse, out FamilySource source, out bool overwriteParameterValues)
        {
            source = FamilySource.Family;
            overwriteParameterValues = false;
            return true;
        }
    }
}
