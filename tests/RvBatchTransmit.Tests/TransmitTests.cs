/*
 * Each test builds cloud models in the local cache under a temporary Host, starts the app, ticks
 * models and posts the transmit command, then checks the saved .rvt copies, the exported .nwc
 * files, dialogs and the log. The cases are one ticked model among two, a cancel after the first
 * file, and a ticked model that cannot be opened.
 */
using System;
using System.IO;
using System.Linq;
using RvBatchTransmit.DataModels;
using Xunit;

namespace RvBatchTransmit.Tests
{
    public class TransmitTests
    {
        /// <summary>
        /// All cached models in these tests share this project GUID, so they sit in one cache
        /// subfolder.
        /// </summary>
        private const string Project = "11111111-2222-3333-4444-555555555555";

        // A cloud model as the local cache holds it: the file's path holds the project's and the model's GUIDs.
        private static string CacheModel(Host host, string name, string elements = "")
        {
            // A new GUID per call keeps two models in one test from colliding on a file name in
            // the shared project folder.
            string model = Guid.NewGuid().ToString();
            // Each model holds a level (Id 2) and a wall (Id 3), plus any extra elements. The
            // central path ending in the given name is where the names "Tower" and "Tower.rvt"
            // seen by the tests come from.
            return host.Model(model + ".bin", "<Level Id=\"2\" Name=\"Level 1\" Category=\"OST_Levels\" /><Wall Id=\"3\" Name=\"Wall\" Category=\"OST_Walls\" />" + elements,
                $"Version=\"2026\" Workshared=\"true\" CentralPath=\"Autodesk Docs://Project/{name}.rvt\"", Path.Combine(host.CacheFolder, "2026", Project));
        }

        [Fact]
        public void TransmitSavesAndExportsTheTickedCloudModelOnly()
        {
            using var host = new Host();
            string tickedFile = CacheModel(host, "Tower", Host.BasePoints);
            string untickedFile = CacheModel(host, "Podium");
            string unticked = File.ReadAllText(untickedFile);
            var data = host.Start();
            // Only Tower is ticked and made the site file, while Podium stays unticked.
            FileItem tower = data.FileModel.CloudModels.Single(m => m.Name == "Tower");
            (tower.IsChecked, data.FileModel.SelectedSiteFile) = (true, tower);

            RvBatchTransmit.App.CommandHandler.Post(PropertyKeys.TransmitCommand());

            string copy = host.Text(data.MainModel.RvtFolder, "Tower.rvt");
            // The saved copy stays workshared, but its central path now points at the copy itself
            // in the RVT folder.
            Assert.Contains($"Workshared=\"true\" CentralPath=\"{Path.Combine(data.MainModel.RvtFolder, "Tower.rvt")}\"", copy);
            Assert.Contains("Element: 3 Wall Wall", host.Text(data.MainModel.NwcFolder, "Tower.nwc"));
            Assert.False(File.Exists(Path.Combine(data.MainModel.RvtFolder, "Podium.rvt")));
            // The unticked model's cache file must keep exactly its original text.
            Assert.Equal(unticked, File.ReadAllText(untickedFile));
            // The temp folder under the host root must be left empty after the transmit.
            Assert.Empty(Directory.GetFiles(Path.Combine(host.Root, "local", "RvBatchTransmit", "Temp")));
            Assert.Contains("Export Result: All Models have been processed.", host.Dialogs.ToString());
            // The full-width space after the arrow is part of the expected log text.
            Assert.Contains("▶　Tower is started.", host.Text(Directory.GetFiles(data.MainModel.RvtFolder, "*.log").Single()));
        }

        [Fact]
        public void CancelClickedAfterTheFirstModelStopsTheTransmit()
        {
            using var host = new Host();
            CacheModel(host, "Tower");
            CacheModel(host, "Podium");
            var data = host.Start();
            foreach (FileItem model in data.FileModel.CloudModels) model.IsChecked = true;
            // Only Podium.rvt remains, so Podium was processed first and the cancel stopped Tower
            // from being saved.
            Host.PostAndCancelAfterTheFirstFile(PropertyKeys.TransmitCommand());

            Assert.Equal(new[] { "Podium.rvt" }, Directory.GetFiles(data.MainModel.RvtFolder, "*.rvt").Select(Path.GetFileName));
            Assert.DoesNotContain("All Models have been processed", host.Dialogs.ToString());
        }

        [Fact]
        public void ATickedModelThatCannotBeOpenedIsReportedAndTheOthersGoOn()
        {
            using var host = new Host();
            string broken = CacheModel(host, "Broken");
            // Swapping the closing tag for an unclosed "<Wall" leaves this model unreadable.
            File.WriteAllText(broken, File.ReadAllText(broken).Replace("</RevitModel>", "<Wall"));
            CacheModel(host, "Tower");
            var data = host.Start();
            foreach (FileItem model in data.FileModel.CloudModels) model.IsChecked = true;

            RvBatchTransmit.App.CommandHandler.Post(PropertyKeys.TransmitCommand());

            Assert.Contains("This file could not opened", BatchUtilities.GetLogWriter().Lines);
            Assert.True(File.Exists(Path.Combine(data.MainModel.RvtFolder, "Tower.rvt")));
            Assert.False(File.Exists(Path.Combine(data.MainModel.RvtFolder, "Broken.rvt")));
        }
    }
}
