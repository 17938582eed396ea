/*
 * Holds the add-in's settings and view models as one XML-serializable object, built from the Revit
 * application at startup. The constructor creates the view-type and IFC-purpose lists, hands them
 * to the view models that use them, fills the cloud file list by scanning local cached model
 * files, then binds views through RefreshAfterImport. Save writes the whole object with
 * XmlSerializer. Load first checks the root element and its first child, returning null for files
 * it does not recognize, and only then deserializes. RefreshAfterImport rebinds two view models to
 * whatever lists the properties currently hold.
 */
using App.TextRecords;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using RvBatchTransmit.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace RvBatchTransmit.DataModels
{
    [Obfuscation(Exclude = true)]
    public class AppData
    {
        public string AppName { get; set; }

        public ObservableCollection<FileItem> FileData { get; set; }
        public ObservableCollection<FileItem> CloudFilesData { get; set; }
        public FileViewModel FileModel { get; set; }

        public ObservableCollection<ViewTypeItem> ViewTypeData { get; set; }
        public ViewsToKeepViewModel ViewsToKeepVM { get; set; }
        public SheetToKeepViewModel SheetsToKeepVM { get; set; }

        public MainViewModel MainModel { get; set; }
        public IfcHeaderViewModel IfcHeaderModel { get; set; }
        public ObservableCollection<IfcPurposeItem> IfcPurposeData { get; set; }
        public IfcAddressViewModel IfcAddressModel { get; set; }
        public IfcClassificationViewModel IfcClassificationModel { get; set; }

        /// <summary>
        /// Leaves every property null; XmlSerializer needs this constructor to deserialize.
        /// </summary>
        public AppData()
        {

        }
        /// <summary>
        /// Order matters: ViewTypeData and IfcPurposeData must exist before the view models that
        /// take them, and both file collections before FileModel.
        /// </summary>
        public AppData(ControlledApplication controlledApp)
        {
            // Load compares the first serialized child against this exact text, so changing it
            // makes earlier saved files load as null.
            AppName = "RvBatchTransmit";

            ViewTypeData = TransmitWorkflow.GetViewTypeItems();

            SheetsToKeepVM = new SheetToKeepViewModel();
            ViewsToKeepVM = new ViewsToKeepViewModel(ViewTypeData);

            IfcHeaderModel = new IfcHeaderViewModel(controlledApp);

            IfcPurposeData = TransmitWorkflow.GetIfcPurposeItems();
            IfcAddressModel = new IfcAddressViewModel(IfcPurposeData);

            IfcClassificationModel = new IfcClassificationViewModel();

            MainModel = new MainViewModel();

            FileData = new ObservableCollection<FileItem>();
            CloudFilesData = new ObservableCollection<FileItem>(GetCloudFiles());

            FileModel = new FileViewModel(FileData, CloudFilesData);
            FileModel.RegisterCloudFileCheckedStates();

            RefreshAfterImport();
        }

        public void RefreshAfterImport()
        {
            ViewsToKeepVM.BindToView(ViewTypeData);
            IfcAddressModel.BindToView(IfcPurposeData);
        }

        /// <summary>
        /// Scans cached .bin files under the local application data folder, keeps one item per
        /// central path, and returns them sorted by name. When selectedModelGuids is given, each
        /// item's IsChecked is set from whether its model GUID is in that list.
        /// </summary>
        public List<FileItem> GetCloudFiles(List<string> selectedModelGuids = null)
        {
            var cloudPaths = new List<string>();
            var cloudFiles = new List<FileItem>();

            string knownFolderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), @"Autodesk\RevitEntitlement");
            foreach (string pathStr in Directory.EnumerateFiles(knownFolderPath, "*.bin", SearchOption.AllDirectories))
            {
                string altPath = pathStr.Replace(@"\Local\", @"\Roaming\");
                // Files whose path lacks the running session's version text are skipped.
                if (!altPath.Contains($@"{App.Session.Version}")) continue;

                // Paths with fewer than two matches are skipped; the first match becomes the
                // project GUID and the last the model GUID.
                var guidAraray = TransmitWorkflow.ExtractMatches(pathStr);
                if(guidAraray.Count < 2) continue;

                BasicFileInfo info = null;
                // Files that cannot be read as Revit models are skipped instead of failing the
                // whole scan.
                try
                {
                    info = BasicFileInfo.Extract(pathStr);
                }
                catch (Exception)
                {
                    continue;
                }

                if (info == null) continue;

                string fileName = info.CentralPath;
                info.Dispose();
                // The first file enumerated for a given central path wins; later copies of the
                // same cloud model are ignored.
                if (cloudPaths.Contains(fileName)) continue;

                cloudPaths.Add(fileName);

                string modelGuid = guidAraray.LastOrDefault();
                // Bytes to MB rounded to one decimal, e.g. 5,347,738 / 1,048,576 gives 5.1.
                double itemsizeInMB = System.Math.Round(new FileInfo(pathStr).Length / 1024f / 1024f, 1);
                var item = new FileItem()
                {
                    SizeInMB = itemsizeInMB,
                    IsCloudModel = true,
                    ModelGuid = modelGuid,
                    LocalPath = pathStr,
                    CloudPath = fileName,
                    ProjectGuid = guidAraray.FirstOrDefault(),
                    Name = Path.GetFileNameWithoutExtension(fileName)
                };

                // Without a list, IsChecked keeps the FileItem default.
                if (selectedModelGuids != null)
                {
                    item.IsChecked = selectedModelGuids.Contains(modelGuid);
                }

                cloudFiles.Add(item);
            }

            var targetFiles = new List<FileItem>();
            var orderedCloudFiles = cloudFiles.OrderBy(x => x.Name);
            foreach (var file in orderedCloudFiles)
            {
                targetFiles.Add(file);
            }

            return targetFiles;
        }

        /// <summary>
        /// Overwrites the file with all public properties, including the view models.
        /// </summary>
        public void Save(string filename)
        {
            using (var sw = new StreamWriter(filename))
            {
                var writer = new XmlSerializer(typeof(AppData));
                writer.Serialize(sw, this);
            }
        }
        public static AppData Load(string filename)
        {
            var doc = new XmlDocument();
            doc.Load(filename);

            // Matches a root named ArrayOfAnyType or AppData at any depth; anything else returns
            // null.
            var rootNode = doc.SelectSingleNode(@"//*[self::ArrayOfAnyType or self::AppData]");
            if (rootNode == null) return null;

            // Save writes AppName first, so this child must hold exactly the app name.
            var appNameNode = rootNode.FirstChild;
            if (appNameNode == null) return null;

            if (appNameNode.InnerText != "RvBatchTransmit") return null;

            // Reads the file a second time for deserialization; a result that is not an AppData
            // comes back as null.
            using (var sr = new StreamReader(filename))
            {
                var reader = new XmlSerializer(typeof(AppData));
                return reader.Deserialize(sr) as AppData;
            }
        }
    }
}
