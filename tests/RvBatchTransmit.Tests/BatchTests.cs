using System.IO;
using System.Linq;
using RvBatchTransmit.DataModels;
using Xunit;

namespace RvBatchTransmit.Tests
{
    public class BatchTests
    {
        private const string Building = "<Level Id=\"2\" Name=\"Level 1\" Category=\"OST_Levels\" />"
            + "<ViewFamilyType Id=\"3\" Name=\"3D\" ViewFamily=\"ThreeDimensional\" />"
            + "<View3D Id=\"4\" Name=\"{3D}\" TypeId=\"3\" />"
            + "<ViewPlan Id=\"5\" Name=\"Level 1\" />"
            + "<Wall Id=\"6\" Name=\"Wall 1\" Category=\"OST_Walls\" />";

        [Fact]
        public void BatchSavesCleanCopiesAndNavisworksFilesOfEachModel()
        {
            using var host = new Host();
            var data = host.Start();
            host.AddFile(host.Model("B-North-01.rvt", Building + "<ViewPlan Id=\"7\" Name=\"Level 1 Copy 1\" />"));
            host.AddFile(host.Model("A-South-02.rvt", Building));

            RvBatchTransmit.App.CommandHandler.Post(PropertyKeys.BatchCommand());

            var saved = Directory.GetFiles(data.MainModel.RvtFolder, "*.rvt").Select(Path.GetFileName).OrderBy(x => x).ToArray();
            Assert.Equal(new[] { "A-South-02.rvt", "B-North-01.rvt" }, saved);
            string copy = host.Text(data.MainModel.RvtFolder, "B-North-01.rvt");
            Assert.Contains("Wall 1", copy);
            Assert.DoesNotContain("Level 1 Copy 1", copy);
            Assert.Contains("Element: 6 Wall Wall 1", host.Text(data.MainModel.NwcFolder, "B-North-01.nwc"));
            Assert.True(File.Exists(Path.Combine(data.MainModel.NwcFolder, "A-South-02.nwc")));
            string log = host.Text(Directory.GetFiles(data.MainModel.RvtFolder, "RvBatchTransmit_*.log").Single());
            Assert.Contains("Processing A-South-02", log);
            Assert.Contains("All files have been processed.", log);
            Assert.Contains("Batch Transmit: All files have been processed.", host.Dialogs.ToString());
            Assert.Contains("Created a temporary export view.", BatchUtilities.GetCurrentIdlingService().Lines);
            Assert.Equal(TransmitState.Normal, RvBatchTransmit.App.Session.ProgressStatus);
        }
    }
}
