// Stand-in for Revit's API (RevitAPI.dll): the application, its UI, the add-in interfaces and
// attributes. TaskDialog writes to standard output; ExternalEvent.Raise has the host run the
// handler at once with the host's UIApplication.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        public ControlledApplication(string versionNumber = ModelFile.CurrentVersion) { VersionNumber = versionNumber; }

        public string VersionNumber { get; }

        public string VersionName => "Autodesk Revit " + VersionNumber;

        /// <summary>
        /// In this stub the build is made from the version number, e.g. "2026" gives "2026.0.0".
        /// Revit reports its real build string here instead.
        /// </summary>
        public string VersionBuild => VersionNumber + ".0.0";
    }

    public class Application : ControlledApplication
    {
        internal static IFailuresProcessor FailuresProcessor;

        internal readonly List<Document> OpenDocuments = new List<Document>();

        public Application(string versionNumber = ModelFile.CurrentVersion) : base(versionNumber) { }

        public DocumentSet Documents
        {
            get
            {
                var set = new DocumentSet();
                set.Items.AddRange(OpenDocuments);
                return set;
            }
        }

        public string SharedParametersFilename { get; set; }

        public static void RegisterFailuresProcessor(IFailuresProcessor processor) => FailuresProcessor = processor;

        public Document OpenDocumentFile(string path) => OpenDocumentFile(new FilePath(path), new OpenOptions());

        /// <summary>
        /// The callback is ignored in this stub. Revit calls it to settle conflicts when a cloud
        /// model is opened.
        /// </summary>
        public Document OpenDocumentFile(ModelPath modelPath, OpenOptions openOptions, IOpenFromCloudCallback callback) => OpenDocumentFile(modelPath, openOptions);

        public Document OpenDocumentFile(ModelPath modelPath, OpenOptions openOptions)
        {
            string file = modelPath.CloudPath ? ModelPathUtils.FindCachedModel(modelPath) : modelPath.Path;
            var document = ModelFile.Load(file);
            document.Application = this;
            document.IsModelInCloud = modelPath.CloudPath;
            document.PathName = modelPath.CloudPath ? ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath) : file;
            switch (openOptions.DetachFromCentralOption)
            {
                case DetachFromCentralOption.DetachAndDiscardWorksets:
                    document.Put("Workshared", false);
                    document.Worksets.Clear();
                    document.Data.Remove("CentralPath");
                    break;
                case DetachFromCentralOption.DetachAndPreserveWorksets:
                    document.Data.Remove("CentralPath");
                    break;
                case DetachFromCentralOption.ClearTransmittedSaveAsNewCentral:
                    document.Put("Transmitted", false);
                    document.Put("CentralPath", file);
                    break;
            }
            OpenDocuments.Add(document);
            return document;
        }

        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            var document = new Document { Application = this };
            document.Put("Version", ModelFile.CurrentVersion);
            OpenDocuments.Add(document);
            return document;
        }

        public DefinitionFile OpenSharedParameterFile() =>
            System.IO.File.Exists(SharedParametersFilename) ? new DefinitionFile { Filename = SharedParametersFilename } : null;
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class InternalException : System.Exception
    {
        public InternalException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }

        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class DialogBoxShowingEventArgs : EventArgs
    {
        public int Result { get; private set; }

        public bool OverrideResult(int resultCode)
        {
            Result = resultCode;
            return true;
        }
    }

    public class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
    {
        public TaskDialogShowingEventArgs(string message) { Message = message; }

        public string Message { get; }
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.UI.Events;

    public enum Result { Cancelled = 1, Succeeded = 0, Failed = -1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    public class ExternalEvent
    {
        private IExternalEventHandler handler;

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent { handler = handler };

        public ExternalEventRequest Raise()
        {
            // Revit only queues the request and calls Execute later, when it is idle.
            handler.Execute(UIApplication.Host);
            return ExternalEventRequest.Accepted;
        }
    }

    public class ElementSet { }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }

        /// <summary>
        /// Empty in this stub, where Revit selects the elements and brings them into view.
        /// </summary>
        public void ShowElements(ICollection<ElementId> elementIds) { }
    }

    public class UIApplication
    {
        internal static UIApplication Host;

        public UIApplication(Application application)
        {
            Application = application;
            Host = this;
        }

        public Application Application { get; }

        public UIDocument ActiveUIDocument { get; private set; }

        public UIDocument OpenAndActivateDocument(string fileName)
        {
            ActiveUIDocument = new UIDocument(Application.OpenDocumentFile(fileName));
            return ActiveUIDocument;
        }
    }

    public class UIControlledApplication
    {
        public UIControlledApplication(ControlledApplication application) { ControlledApplication = application; }

        public ControlledApplication ControlledApplication { get; }

        /// <summary>
        /// Always zero in this stub. Revit gives the handle of its main window.
        /// </summary>
        public IntPtr MainWindowHandle => IntPtr.Zero;

        public Dictionary<string, List<RibbonPanel>> RibbonTabs { get; } = new Dictionary<string, List<RibbonPanel>>();

        /// <summary>
        /// Nothing in this stub raises this event. Revit raises it whenever a dialog box or message
        /// is about to be shown.
        /// </summary>
        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing;

        public void CreateRibbonTab(string tabName) => RibbonTabs.Add(tabName, new List<RibbonPanel>());

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel { Name = panelName };
            RibbonTabs[tabName].Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        public string Name { get; internal set; }

        public List<RibbonItem> Items { get; } = new List<RibbonItem>();

        /// <summary>
        /// Any item data other than PushButtonData fails the cast with InvalidCastException. Revit
        /// also accepts other item kinds, such as pulldown buttons.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            var data = (PushButtonData)itemData;
            var button = new PushButton { Name = data.Name, ItemText = data.Text, AssemblyName = data.AssemblyName, ClassName = data.ClassName };
            Items.Add(button);
            return button;
        }
    }

    public class RibbonItemData
    {
        public string Name { get; protected set; }

        public string Text { get; set; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }
    }

    public class RibbonItem
    {
        public string Name { get; internal set; }

        public string ItemText { get; internal set; }

        public string ToolTip { get; set; }
    }

    public class PushButton : RibbonItem
    {
        public string AssemblyName { get; internal set; }

        public string ClassName { get; internal set; }

        public object LargeImage { get; set; }

        public object Image { get; set; }

        public ContextualHelp ContextualHelp { get; private set; }

        public void SetContextualHelp(ContextualHelp help) => ContextualHelp = help;
    }

    public enum ContextualHelpType { None, Url, ChmFile, ContextId }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType type, string path) { HelpType = type; HelpPath = path; }

        public ContextualHelpType HelpType { get; }

        public string HelpPath { get; }
    }

    public enum TaskDialogResult { None, Ok, Cancel, Close }

    public static class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine($"{title}: {mainInstruction}");
            return TaskDialogResult.Close;
        }
    }
}
