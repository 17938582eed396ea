using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Licensing;
using RvUtils.Components;
using App.CodeTables;
using RvBatchTransmit.Helpers;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace RvBatchTransmit.DataModels
{
    /// <summary>
    ///     The add-in's session in Revit: the Revit objects, Revit's main window, the progress state, the licence.
    /// </summary>
    public class BatchUtilities
    {
        /// <summary>
        /// One log writer is shared by every window and run in the process.
        /// </summary>
        private static readonly LogWriter logWriter = new LogWriter();

        public BatchUtilities(string majorRv, string exeName, Version version, string configPath, string config, string icon)
        {
            MajorRv = majorRv;
            ExeName = exeName;
            AddinVersion = version;
            // The settings folder sits under the user's roaming application data. CreateDirectory
            // does nothing when it already exists.
            ConfigFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), configPath);
            Directory.CreateDirectory(ConfigFolder);
            ConfigFile = Path.Combine(ConfigFolder, config);
            Icon = icon;
            MainWindowHook = new MainWindowHook(this);
            ExceptionForm = new ExceptionForm(this);
        }

        public string MajorRv { get; }
        /// <summary>
        /// Throws when MajorRv is not a whole number.
        /// </summary>
        public int RevitVersionNumber => int.Parse(MajorRv);
        public string Version => MajorRv;
        public string ExeName { get; }
        public Version AddinVersion { get; }
        public string ConfigFolder { get; }
        public string ConfigFile { get; }
        public string Icon { get; }

        public UIControlledApplication UiControlledApplication { get; set; }
        public ControlledApplication ControlledApplication { get; set; }
        public UIApplication UiApplication { get; set; }
        public Application Application { get; set; }
        public Document Document { get; set; }
        public UIDocument UiDocument { get; set; }
        public IntPtr MainHandle { get; set; }
        public Window MainWindow { get; set; }

        public TransmitState ProgressStatus { get; set; } = TransmitState.Normal;
        /// <summary>
        /// Starts unchecked and changes only through ShowLicUiEvent.
        /// </summary>
        public LicCheckResult LicResult { get; private set; } = LicCheckResult.NotChecked;

        public MainWindowHook MainWindowHook { get; }
        public ExceptionForm ExceptionForm { get; }

        public static LogWriter GetLogWriter() => logWriter;

        // Shows the add-in's window owned by Revit's main window.
        public void ShowWindow(Window window, bool modal)
        {
            // Owning by Revit's main window handle keeps this window above Revit, so MainHandle
            // must be set first.
            new WindowInteropHelper(window).Owner = MainHandle;
            // Icon must be an absolute URI; a relative path makes Uri throw.
            window.Icon = new BitmapImage(new Uri(Icon));
            // ShowDialog blocks until the window closes.
            if (modal) window.ShowDialog();
            else window.Show();
        }

        // Asks the licence server for this machine's licence and reports its answer.
        public void ShowLicUiEvent()
        {
            LicenseAnswer answer = LicenseServer.Check(ExeName, AddinVersion.ToString(), Environment.MachineName);
            // Any answer that is not granted becomes Refused; Finish is never set here. The
            // server's message is shown either way.
            LicResult = answer.Granted ? LicCheckResult.Ok : LicCheckResult.Refused;
            TaskDialog.Show(ExeName, answer.Message);
        }
    }
}
