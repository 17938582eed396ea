/*
 * Tests AppData's scan of cached cloud models and the round trip of saved settings. Cached writes
 * an empty model with a random GUID file name and a CentralPath into a cache subfolder. The save
 * test sets one option in each view model, saves to XML, loads it back and checks each value. It
 * then expects Load to return null for an AppData file that names another application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RvBatchTransmit.Components.Enums;
using RvBatchTransmit.DataModels;
using Xunit;

namespace RvBatchTransmit.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The random GUID file name serves as the model's GUID, and the name returned from the
        /// scan comes from CentralPath.
        /// </summary>
        private static string Cached(Host host, string folder, string centralPath) =>
            host.Model(Guid.NewGuid() + ".bin", "", $"Version=\"2026\" CentralPath=\"{centralPath}\"", Path.Combine(host.CacheFolder, folder));

        [Fact]
        public void CloudFilesAreTheCachedModelsOfThisVersionSortedAndTickedAgain()
        {
            using var host = new Host();
            string project = Guid.NewGuid().ToString();
            string zone = Cached(host, Path.Combine("2026", project), "Autodesk Docs://P/Zone.rvt");
            string annex = Cached(host, Path.Combine("2026", project), "Autodesk Docs://P/Annex.rvt");
            // A second Annex cached one level deeper, under "copy", must not add a third entry.
            Cached(host, Path.Combine("2026", project, "copy"), "Autodesk Docs://P/Annex.rvt");
            // Cached under 2025, so it is of another version and must be left out.
            Cached(host, Path.Combine("2025", project), "Autodesk Docs://P/Old.rvt");
            // Sits directly in the version folder with no project folder, and must not be listed.
            Cached(host, "2026", "Autodesk Docs://P/OneGuid.rvt");
            // A file in the project folder that is not a model must be skipped rather than stop
            // the scan.
            File.WriteAllText(Path.Combine(host.CacheFolder, "2026", project, Guid.NewGuid() + ".bin"), "not a model");
            var data = host.Start();
            string zoneGuid = Path.GetFileNameWithoutExtension(zone);

            // Only the models whose GUID is in the list come back ticked.
            List<FileItem> files = data.GetCloudFiles(new List<string> { zoneGuid });

            // Sorted by name: Annex comes before Zone although it was written second.
            Assert.Equal(new[] { "Annex", "Zone" }, files.Select(f => f.Name));
            var annexItem = files.Single(f => f.Name == "Annex");
            // The project GUID comes from the folder holding the cached file.
            Assert.Equal(project, annexItem.ProjectGuid);
            Assert.Equal(annex, annexItem.LocalPath);
            Assert.False(annexItem.IsChecked);
            Assert.True(files.Single(f => f.Name == "Zone").IsChecked);
            Assert.Equal(zoneGuid, files.Single(f => f.Name == "Zone").ModelGuid);
        }

        [Fact]
        public void SavedSettingsLoadBackAndOtherFilesAreRejected()
        {
            using var host = new Host();
            var data = host.Start();
            data.MainModel.RvtPrefix = "TX";
            data.MainModel.RvtOpenMethod = RvtOpenMethod.Local;
            data.ViewsToKeepVM.ViewNamesToKeep = "Site; Roof";
            data.SheetsToKeepVM.KeepSheetsWithViews = true;
            data.ViewTypeData.First(t => t.Name == "Floor Plan").IsChecked = true;
            data.IfcHeaderModel.Organization = "Studio";
            // The test expects the purpose item at index 1 to be SITE, as the loaded check shows.
            data.IfcPurposeData[1].IsSelected = true;
            data.IfcClassificationModel.Name = "Uniclass";
            host.AddFile(host.Model("A.rvt"));
            string file = Path.Combine(host.Root, "settings.xml");

            data.Save(file);
            AppData loaded = AppData.Load(file);

            Assert.Equal("TX", loaded.MainModel.RvtPrefix);
            Assert.Equal(RvtOpenMethod.Local, loaded.MainModel.RvtOpenMethod);
            Assert.Equal("Site; Roof", loaded.ViewsToKeepVM.ViewNamesToKeep);
            Assert.True(loaded.SheetsToKeepVM.KeepSheetsWithViews);
            Assert.True(loaded.ViewTypeData.First(t => t.Name == "Floor Plan").IsChecked);
            Assert.Equal("Studio", loaded.IfcHeaderModel.Organization);
            Assert.Equal("SITE", loaded.IfcAddressModel.SelectedPurpose.Purpose);
            Assert.Equal("Uniclass", loaded.IfcClassificationModel.Name);
            // The file list is saved too, so the one added model comes back.
            Assert.Equal("A", loaded.FileModel.FileCollection.Single().Name);

            File.WriteAllText(file, "<AppData><AppName>SomethingElse</AppName></AppData>");
            // The file is valid XML but names another application, so Load must return null rather
            // than partial settings.
            Assert.Null(AppData.Load(file));
        }
    }
}
