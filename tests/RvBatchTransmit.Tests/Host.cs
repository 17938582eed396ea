/*
 * Sets up an isolated run for each test. A temp root holds models, output folders and the cache
 * folder; XDG variables point the per-user data and config folders into it; console output is
 * captured in Dialogs. The constructor fills App.Session and opens Active.rvt. Start must be
 * called before AddFile or a batch, since both read App.Data. Dispose restores the console, resets
 * ProgressStatus and deletes the root, so tests share no files. The assembly attribute turns off
 * parallel runs because App.Session, App.Data and the console are process-wide.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using App.TextRecords;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using ExternalEvents;
using RvBatchTransmit;
using RvBatchTransmit.DataModels;
using RvBatchTransmit.Helpers;
using RvBatchTransmit.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RvBatchTransmit.Tests
{
    /// <summary>
    ///     Plays Revit's part up to the WPF and licence walls: OnStartup's session, EntryCommand's Revit objects,
    ///     the command handler, the options, and App.Data as the AppData constructor builds it but for BindToView.
    /// </summary>
    public sealed class Host : IDisposable
    {
        /// <summary>
        /// A new, uniquely named temp folder for each Host, removed in Dispose.
        /// </summary>
        public readonly string Root = Directory.CreateTempSubdirectory("rvbt").FullName;
        public readonly StringWriter Dialogs = new StringWriter();
        /// <summary>
        /// The real console writer, kept so Dispose can put it back.
        /// </summary>
        private readonly TextWriter _console = Console.Out;

        public Host(string revitVersion = "2026")
        {
            // On platforms that honour the XDG variables, folders derived from them resolve under
            // Root; CacheFolder follows the same "local" path.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "local"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "roaming"));
            // Created up front so the cache folder exists even when a test writes no cached model.
            Directory.CreateDirectory(CacheFolder);
            Console.SetOut(Dialogs);

            var application = new Application(revitVersion);
            var uiControlled = new UIControlledApplication(application);
            var assembly = typeof(App).Assembly;
            // The session is built from the add-in assembly itself, as OnStartup would, so version
            // and name checks see real values.
            App.Session = new BatchUtilities(PluginUtilities.GetRevitMajorVersion(assembly), Path.GetFileNameWithoutExtension(assembly.Location),
                assembly.GetName().Version, PropertyKeys.ConfigPath(), PropertyKeys.ConfigName(), PropertyKeys.IconName());
            App.Session.UiControlledApplication = uiControlled;
            App.Session.ControlledApplication = uiControlled.ControlledApplication;
            // Cleared because App.Data is static and would otherwise carry over from the previous
            // test.
            App.Data = null;

            UiApplication = new UIApplication(application);
            UiApplication.OpenAndActivateDocument(Model("Active.rvt"));
        }

        /// <summary>
        /// A project base point and a shared base point, both at the origin, for tests that need
        /// the site-file handling.
        /// </summary>
        public const string BasePoints = "<BasePoint Id=\"40\" Position=\"0 0 0\" /><BasePoint Id=\"41\" IsShared=\"true\" Position=\"0 0 0\" />";

        public UIApplication UiApplication { get; }

        public string CacheFolder => Path.Combine(Root, "local", @"Autodesk\RevitEntitlement");

        /// <summary>
        /// CreateDirectory leaves an existing folder alone, so repeated calls just return the same
        /// full path.
        /// </summary>
        public string Folder(string name) => Directory.CreateDirectory(Path.Combine(Root, name)).FullName;

        // EntryCommand's Revit objects, the handler and the options, then App.Data.
        public AppData Start()
        {
            App.Session.UiApplication = UiApplication;
            App.Session.Application = UiApplication.Application;
            App.Session.Document = UiApplication.ActiveUIDocument.Document;
            App.Session.UiDocument = new UIDocument(App.Session.Document);
            App.CommandHandler = new CommandEventHandler();
            // Options are initialised before the view-type and IFC items are built from
            // TransmitWorkflow.
            TransmitWorkflow.InitializeOptions();

            // The same ViewTypeData collection is handed to ViewsToKeepVM, so ticking an item is
            // seen by both.
            var data = new AppData { AppName = "RvBatchTransmit", ViewTypeData = TransmitWorkflow.GetViewTypeItems() };
            data.SheetsToKeepVM = new SheetToKeepViewModel();
            data.ViewsToKeepVM = new ViewsToKeepViewModel { ViewTypeCollection = data.ViewTypeData };
            data.IfcHeaderModel = new IfcHeaderViewModel(App.Session.ControlledApplication);
            data.IfcPurposeData = TransmitWorkflow.GetIfcPurposeItems();
            data.IfcAddressModel = new IfcAddressViewModel { PurposeCollection = data.IfcPurposeData };
            data.IfcClassificationModel = new IfcClassificationViewModel();
            data.MainModel = new MainViewModel();
            data.FileData = new ObservableCollection<FileItem>();
            // Cloud files are read from the cache folder at this point, so cached models must be
            // written before Start is called.
            data.CloudFilesData = new ObservableCollection<FileItem>(data.GetCloudFiles());
            data.FileModel = new FileViewModel(data.FileData, data.CloudFilesData);
            data.FileModel.RegisterCloudFileCheckedStates();
            App.Data = data;

            // Only "out" is created here; the four subfolder paths are just assigned.
            string output = Folder("out");
            data.MainModel.RvtFolder = Path.Combine(output, "rvt");
            data.MainModel.NwcFolder = Path.Combine(output, "nwc");
            data.MainModel.IfcFolder = Path.Combine(output, "ifc");
            data.MainModel.DwgFolder = Path.Combine(output, "dwg");
            return data;
        }

        // Writes a model file of this Revit version: the root, then the elements given as XML.
        public string Model(string name, string elements = "", string root = "Version=\"2026\"", string folder = null)
        {
            // Defaults to the models folder; creating the parent also covers explicit folders such
            // as cache subfolders.
            string path = Path.Combine(folder ?? Folder("models"), name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Every model gets phase 1 "New Construction". The root argument replaces the default
            // attributes entirely.
            File.WriteAllText(path, $"<RevitModel {root}><Phase Id=\"1\" Name=\"New Construction\" />{elements}</RevitModel>");
            return path;
        }

        public FileItem AddFile(string path)
        {
            // Size comes from FileInfo, so the file must already exist.
            var item = new FileItem { Name = Path.GetFileNameWithoutExtension(path), LocalPath = path, Size = new FileInfo(path).Length };
            App.Data.FileModel.FileCollection.Add(item);
            return item;
        }

        // Posts the command while the window's Cancel is clicked as soon as the first file is finished.
        public static void PostAndCancelAfterTheFirstFile(string command)
        {
            LogWriter log = BatchUtilities.GetLogWriter();
            // Cancels only while a run is in progress and exactly one file has finished, so the
            // check can fire just once.
            Action window = () => { if (log.IsRunning && log.FinishedCount == 1) log.Cancel(); };
            log.Changed += window;
            // Unsubscribed in finally so the handler cannot cancel runs in later tests, even if
            // Post throws.
            try { App.CommandHandler.Post(command); }
            finally { log.Changed -= window; }
        }

        /// <summary>
        /// Joins the parts into one path and returns the file's text.
        /// </summary>
        public string Text(params string[] path) => File.ReadAllText(Path.Combine(Path.Combine(path)));

        public void Dispose()
        {
            // The console is restored first so later output is not written into a disposed host's
            // Dialogs.
            Console.SetOut(_console);
            App.Session.ProgressStatus = TransmitState.Normal;
            Directory.Delete(Root, true);
        }
    }
}
