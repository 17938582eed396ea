/*
 * End-to-end tests of the batch command. Each test builds a Host and gets AppData from Start, then
 * sets options and writes small XML model files. It adds the files to the file list and posts the
 * batch command through App.CommandHandler, then reads the saved copies, exports and logs back as
 * plain text. Every model is the shared Building fragment plus the test's own elements, so an
 * element counts as kept or purged by whether its name still appears in the saved copy. Options
 * must be set on the returned AppData before posting, because the command reads them from
 * App.Data.
 */
using System.IO;
using System.Linq;
using App.CodeTables;
using Autodesk.Revit.DB;
using RvBatchTransmit.Components.Enums;
using RvBatchTransmit.DataModels;
using Xunit;

namespace RvBatchTransmit.Tests
{
    public class BatchTests
    {
        /// <summary>
        /// Smallest model the tests share: one level, a 3D view type with its {3D} view, a plan
        /// named after the level and one wall. Its ids run from 2 to 6, so appended elements start
        /// at 7; Host.Model adds phase 1 to every file.
        /// </summary>
        private const string Building = "<Level Id=\"2\" Name=\"Level 1\" Category=\"OST_Levels\" />"
            + "<ViewFamilyType Id=\"3\" Name=\"3D\" ViewFamily=\"ThreeDimensional\" />"
            + "<View3D Id=\"4\" Name=\"{3D}\" TypeId=\"3\" />"
            + "<ViewPlan Id=\"5\" Name=\"Level 1\" />"
            + "<Wall Id=\"6\" Name=\"Wall 1\" Category=\"OST_Walls\" />";

        /// <summary>
        /// With default options, two models are processed. Each gets a saved copy and an NWC file,
        /// the log and final dialog report completion, and the add-in can then shut down.
        /// </summary>
        [Fact]
        public void BatchSavesCleanCopiesAndNavisworksFilesOfEachModel()
        {
            using var host = new Host();
            var data = host.Start();
            // The extra "Level 1 Copy 1" plan is a duplicated view that default options are
            // expected to purge from the copy.
            host.AddFile(host.Model("B-North-01.rvt", Building + "<ViewPlan Id=\"7\" Name=\"Level 1 Copy 1\" />"));
            host.AddFile(host.Model("A-South-02.rvt", Building));

            // The assertions read files straight after Post, so the test relies on the whole batch
            // having finished by the time Post returns.
            RvBatchTransmit.App.CommandHandler.Post(PropertyKeys.BatchCommand());

            // Names are sorted so the check does not depend on processing order; A-South-02 was
            // added second but is listed first.
            var saved = Directory.GetFiles(data.MainModel.RvtFolder, "*.rvt").Select(Path.GetFileName).OrderBy(x => x).ToArray();
            Assert.Equal(new[] { "A-South-02.rvt", "B-North-01.rvt" }, saved);
            string copy = host.Text(data.MainModel.RvtFolder, "B-North-01.rvt");
            Assert.Contains("Wall 1", copy);
            Assert.DoesNotContain("Level 1 Copy 1", copy);
            // The NWC text is expected to list the wall as its id 6, its category and its name.
            Assert.Contains("Element: 6 Wall Wall 1", host.Text(data.MainModel.NwcFolder, "B-North-01.nwc"));
            Assert.True(File.Exists(Path.Combine(data.MainModel.NwcFolder, "A-South-02.nwc")));
            // Single fails on zero or several matches, so exactly one run log must be written next
            // to the saved copies.
            string log = host.Text(Directory.GetFiles(data.MainModel.RvtFolder, "RvBatchTransmit_*.log").Single());
            Assert.Contains("Processing A-South-02", log);
            Assert.Contains("All files have been processed.", log);
            // The completion dialog is read from Dialogs because Host sends console output there.
            Assert.Contains("Batch Transmit: All files have been processed.", host.Dialogs.ToString());
            // GetLogWriter holds the run's lines in memory, separately from the log file read
            // above.
            Assert.Contains("Created a temporary export view.", BatchUtilities.GetLogWriter().Lines);
            Assert.Equal(TransmitState.Normal, RvBatchTransmit.App.Session.ProgressStatus);
            // A fresh App shut down with the session's UiControlledApplication must still report
            // success after a batch.
            Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, new App().OnShutdown(RvBatchTransmit.App.Session.UiControlledApplication));
        }
    
        /// <summary>
        /// Adds one model, runs the batch and returns the saved copy as text. Default naming keeps
        /// the input file name, as the first test shows.
        /// </summary>
        private static string Run(Host host, AppData data, string model)
        {
            host.AddFile(model);
            RvBatchTransmit.App.CommandHandler.Post(PropertyKeys.BatchCommand());
            return host.Text(data.MainModel.RvtFolder, Path.GetFileName(model));
        }

        /// <summary>
        /// Only sets IsChecked to true, and only on the view types given; every other type keeps
        /// the state it had from Start.
        /// </summary>
        private static void Tick(AppData data, params ViewType[] types)
        {
            foreach (var item in data.ViewTypeData.Where(t => types.Contains(t.Type))) item.IsChecked = true;
        }

        /// <summary>
        /// Which views and sheets survive depends on the ticked view types, the view-name list and
        /// both sheet options. The model has views and sheets that should stay, and others that
        /// should go.
        /// </summary>
        [Fact]
        public void ViewsAndSheetsAreKeptOrPurgedAsTheOptionsSay()
        {
            using var host = new Host();
            var data = host.Start();
            // Ceiling plans are left unticked, so of the two ceiling plans only the one named in
            // the keep list should survive.
            Tick(data, ViewType.FloorPlan, ViewType.ThreeD, ViewType.DraftingView, ViewType.Section);
            // The names are separated by a comma and a space.
            data.ViewsToKeepVM.ViewNamesToKeep = "Keep Ceiling, Other";
            // Sheet "Plans" holds view 5, so KeepSheetsWithViews keeps it. Sheet "Spare" (A900)
            // has no views and is kept only by its number; sheet "Empty" (A101) has neither and is
            // expected to be purged.
            data.SheetsToKeepVM.KeepSheetsWithViews = true;
            data.SheetsToKeepVM.SheetNumbersToKeep = "A900";

            // Drafting view "Notes" owns a detail element and should stay, while the empty
            // drafting views should go. The schedule is placed on sheet 34 through the
            // ScheduleSheetInstance.
            string copy = Run(host, data, host.Model("Views.rvt", Building
                + "<ViewPlan Id=\"10\" Name=\"Keep Ceiling\" ViewType=\"CeilingPlan\" /><ViewPlan Id=\"11\" Name=\"Lose Ceiling\" ViewType=\"CeilingPlan\" />"
                + "<ViewPlan Id=\"12\" Name=\"Level 1 WIP\" /><ViewPlan Id=\"13\" Name=\"Level 1 Copy 2\" /><View3D Id=\"14\" Name=\"{3D - bob}\" />"
                + "<View3D Id=\"15\" Name=\"Model Check\" /><View Id=\"16\" Name=\"Section 3\" ViewType=\"Section\" /><View Id=\"17\" Name=\"Section A-A\" ViewType=\"Section\" />"
                + "<ViewDrafting Id=\"18\" Name=\"Drafting 1\" /><ViewDrafting Id=\"19\" Name=\"Empty Notes\" />"
                + "<ViewDrafting Id=\"20\" Name=\"Notes\" /><Element Id=\"21\" Name=\"Note\" Category=\"OST_DetailComponents\" OwnerViewId=\"20\" />"
                + "<ViewSheet Id=\"30\" Name=\"Plans\" SheetNumber=\"A100\" Views=\"5\" /><ViewSheet Id=\"31\" Name=\"Empty\" SheetNumber=\"A101\" />"
                + "<ViewSheet Id=\"32\" Name=\"Spare\" SheetNumber=\"A900\" /><ViewSheet Id=\"33\" Name=\"Cover Sheet\" SheetNumber=\"A000\" />"
                + "<ViewSheet Id=\"34\" Name=\"Other\" SheetNumber=\"A200\" /><ViewSchedule Id=\"35\" Name=\"Door Schedule\" /><ScheduleSheetInstance Id=\"36\" ScheduleId=\"35\" OwnerViewId=\"34\" />"));

            // Quoted names such as "\"Level 1\"" match only the full attribute value, so the
            // surviving "Level 1 WIP" or "Empty Notes" text cannot satisfy the check by substring.
            foreach (string kept in new[] { "\"Level 1\"", "Keep Ceiling", "Model Check", "Section A-A", "\"Notes\"", "\"Plans\"", "\"Spare\"", "Cover Sheet", "Door Schedule" })
                Assert.Contains(kept, copy);
            // The quoted "\"Empty\"" picks out the sheet name, not the "Empty Notes" view.
            foreach (string purged in new[] { "Lose Ceiling", "WIP", "Copy 2", "bob", "Section 3", "Drafting 1", "Empty Notes", "\"Empty\"" })
                Assert.DoesNotContain(purged, copy);
        }

        /// <summary>
        /// With KeepViewsOnSheets set, only the schedule linked to sheet 13 by a
        /// ScheduleSheetInstance should stay; the unplaced schedule and the legend go.
        /// </summary>
        [Fact]
        public void SchedulesAndLegendsOffSheetsArePurgedWhenViewsOnSheetsAreKept()
        {
            using var host = new Host();
            var data = host.Start();
            Tick(data, ViewType.FloorPlan, ViewType.ThreeD);
            data.ViewsToKeepVM.KeepViewsOnSheets = true;

            string copy = Run(host, data, host.Model("Schedules.rvt", Building
                + "<ViewSchedule Id=\"10\" Name=\"Loose Schedule\" /><View Id=\"11\" Name=\"Loose Legend\" ViewType=\"Legend\" />"
                + "<ViewSchedule Id=\"12\" Name=\"Placed Schedule\" /><ViewSheet Id=\"13\" Name=\"Plans\" SheetNumber=\"A100\" />"
                + "<ScheduleSheetInstance Id=\"14\" ScheduleId=\"12\" OwnerViewId=\"13\" />"));

            Assert.Contains("Placed Schedule", copy);
            Assert.DoesNotContain("Loose Schedule", copy);
            Assert.DoesNotContain("Loose Legend", copy);
        }

        /// <summary>
        /// Array groups are ungrouped so their members stay, and levels are moved onto the shared
        /// levels and grids workset.
        /// </summary>
        [Fact]
        public void ArrayGroupsAreUngroupedAndGroupedLevelsMoveToTheLevelsAndGridsWorkset()
        {
            using var host = new Host();
            var data = host.Start();
            (data.MainModel.ExplodeArrays, data.MainModel.CommonLevelsGridsWorkset) = (true, true);

            // The third argument replaces the whole root attribute string, so Version is repeated
            // next to Workshared; the group and workset options apply to a workshared model.
            string copy = Run(host, data, host.Model("Groups.rvt", Building
                + "<Group Id=\"10\" Name=\"Array 1\" ELEM_TYPE_PARAM=\"Array Group 1\" /><Wall Id=\"11\" Name=\"Arrayed wall\" Category=\"OST_Walls\" GroupId=\"10\" />"
                + "<Group Id=\"12\" Name=\"Array 2\" ELEM_TYPE_PARAM=\"Array Group 2\" /><Group Id=\"13\" Name=\"Datum Group\" ELEM_TYPE_PARAM=\"Datums\" />"
                + "<Level Id=\"14\" Name=\"Level 2\" Category=\"OST_Levels\" GroupId=\"13\" />", "Version=\"2026\" Workshared=\"true\""));

            // Parsed as XML because the check compares attribute values between elements, not just
            // text.
            var model = System.Xml.Linq.XElement.Parse(copy);
            // Single requires exactly one workset with this name in the copy.
            var workset = model.Elements("Workset").Single(w => (string)w.Attribute("Name") == "Shared Levels and Grids");
            // No Group may remain, including the datum group that is not an array.
            Assert.Empty(model.Elements("Group"));
            Assert.Contains("Arrayed wall", copy);
            // Every level must carry the workset's id, not only Level 2 that was grouped.
            Assert.All(model.Elements("Level"), level => Assert.Equal((string)workset.Attribute("Id"), (string)level.Attribute("WorksetId")));
        }

        /// <summary>
        /// A room owned by another user cannot be deleted. The run is expected to log that and
        /// still delete the other unplaced room.
        /// </summary>
        [Fact]
        public void ElementsBorrowedByAnotherUserAreReportedAndTheOthersAreStillDeleted()
        {
            using var host = new Host();
            var data = host.Start();
            // The model is opened with the Local method.
            data.MainModel.RvtOpenMethod = RvtOpenMethod.Local;

            // Room 11 carries an Owner attribute, which marks it as borrowed; room 10 has none.
            string copy = Run(host, data, host.Model("Borrowed.rvt", Building
                + "<Room Id=\"10\" Name=\"Unplaced Room\" Category=\"OST_Rooms\" /><Room Id=\"11\" Name=\"Borrowed Room\" Category=\"OST_Rooms\" Owner=\"someone\" />",
                "Version=\"2026\" Workshared=\"true\""));

            Assert.DoesNotContain("Unplaced Room", copy);
            Assert.Contains("Borrowed Room", copy);
            // The log line gives the count of elements that could not be checked out, here 1, and
            // the step that hit them.
            Assert.Contains("Could not check out 1 elements in PurgeElements.", BatchUtilities.GetLogWriter().Lines);
        }

        /// <summary>
        /// Unplaced rooms and areas, CAD imports, point clouds and links are purged, along with
        /// templates and filters no view uses.
        /// </summary>
        [Fact]
        public void UnplacedRoomsAndAreasCadPointCloudsLinksAndUnusedTemplatesAndFiltersArePurged()
        {
            using var host = new Host();
            var data = host.Start();
            // Both plan types are ticked; the template and filter are referenced only by plan 25,
            // which uses both.
            Tick(data, ViewType.FloorPlan, ViewType.AreaPlan);

            // A room or area with a Location and ROOM_AREA counts as placed; the ones without are
            // expected to go. Import 15 is owned by plan 5 and import 17 is an instance of CAD
            // type 16.
            string copy = Run(host, data, host.Model("Elements.rvt", Building
                + "<Room Id=\"10\" Name=\"Placed Room\" Category=\"OST_Rooms\" Location=\"1 1 0\" ROOM_AREA=\"20\" /><Room Id=\"11\" Name=\"Unplaced Room\" Category=\"OST_Rooms\" />"
                + "<ViewPlan Id=\"12\" Name=\"Area Plan\" ViewType=\"AreaPlan\" /><Area Id=\"13\" Name=\"Placed Area\" Category=\"OST_Areas\" Location=\"1 1 0\" ROOM_AREA=\"20\" />"
                + "<Area Id=\"14\" Name=\"Unplaced Area\" Category=\"OST_Areas\" />"
                + "<ImportInstance Id=\"15\" Name=\"Plan CAD\" OwnerViewId=\"5\" /><CADLinkType Id=\"16\" Name=\"Site.dwg\" /><ImportInstance Id=\"17\" Name=\"Site CAD\" TypeId=\"16\" />"
                + "<PointCloudInstance Id=\"18\" Name=\"Scan\" /><RevitLinkType Id=\"19\" Name=\"Link.rvt\" Path=\"Link.rvt\" /><RevitLinkInstance Id=\"20\" Name=\"Link Instance\" TypeId=\"19\" />"
                + "<ViewPlan Id=\"21\" Name=\"Used Template\" IsTemplate=\"true\" /><ViewPlan Id=\"22\" Name=\"Unused Template\" IsTemplate=\"true\" />"
                + "<ParameterFilterElement Id=\"23\" Name=\"Used Filter\" /><ParameterFilterElement Id=\"24\" Name=\"Unused Filter\" />"
                + "<ViewPlan Id=\"25\" Name=\"Level 2\" ViewTemplateId=\"21\" Filters=\"23\" />"));

            foreach (string kept in new[] { "Placed Room", "Placed Area", "Used Template", "Used Filter" })
                Assert.Contains(kept, copy);
            // "Link" covers the link type, its path and the link instance together.
            foreach (string purged in new[] { "Unplaced Room", "Unplaced Area", "Plan CAD", "Site CAD", "Site.dwg", "Scan", "Link", "Unused Template", "Unused Filter" })
                Assert.DoesNotContain(purged, copy);
        }

        /// <summary>
        /// Output names are built from prefix, suffix and name-field options, with one NWC or IFC
        /// output per matching view.
        /// </summary>
        [Fact]
        public void OutputNamesTakePrefixSuffixFieldsAndOneFilePerView()
        {
            using var host = new Host();
            var data = host.Start();
            var options = data.MainModel;
            (options.RvtPrefix, options.RvtSuffix, options.RvtNameFieldCount) = ("TX", "S", 2);
            (options.NwcViewSelectionMode, options.NwcViewSearchString, options.NwcFileNameType, options.NwcPrefix) = (ViewSelectionMode.Multiple, "Export", FileNameType.AppendViewName, "N");
            (options.IfcRequired, options.IfcViewSelectionMode, options.IfcViewSearchString, options.IfcFileNameType, options.IfcPhaseName) = (true, ViewSelectionMode.Multiple, "Export", FileNameType.SameFileName, " New Construction ");
            (options.DwgRequired, options.DwgSuffix) = (true, "D");
            // Both export views are named in the keep list so they survive the purge and can be
            // exported.
            data.ViewsToKeepVM.ViewNamesToKeep = "Export A, Export/B";
            host.AddFile(host.Model("AB-CD-EF.rvt", Building + "<View3D Id=\"7\" Name=\"Export A\" /><View3D Id=\"8\" Name=\"Export/B\" />"));

            RvBatchTransmit.App.CommandHandler.Post(PropertyKeys.BatchCommand());

            // With RvtNameFieldCount 2, "AB-CD-EF" keeps its first two hyphen fields, "AB-CD".
            // Prefix and suffix are then joined by underscores, giving "TX_AB-CD_S.rvt".
            Assert.True(File.Exists(Path.Combine(options.RvtFolder, "TX_AB-CD_S.rvt")));
            // NWC names keep the full model name and append the view name; the "/" in "Export/B"
            // becomes "_".
            Assert.Equal(new[] { "N_AB-CD-EF_Export A.nwc", "N_AB-CD-EF_Export_B.nwc" }, Directory.GetFiles(options.NwcFolder).Select(Path.GetFileName).OrderBy(x => x));
            // With SameFileName, each IFC view gets its own folder named after the view, here
            // "Export_B", holding a file named after the model.
            Assert.Contains("View: Export/B", host.Text(options.IfcFolder, "Export_B", "AB-CD-EF.ifc"));
            // The phase name " New Construction " has spaces around it yet is expected to resolve
            // to phase 1.
            Assert.Contains("Option: ActivePhase=1", host.Text(options.IfcFolder, "Export_B", "AB-CD-EF.ifc"));
            // DWG keeps its default view selection and writes one file, from the {3D} view, named
            // with the "D" suffix.
            Assert.Contains("View: {3D}", host.Text(options.DwgFolder, "AB-CD-EF_D.dwg"));
        }

        /// <summary>
        /// With overwriting off, a view whose NWC or DWG output already exists is skipped and the
        /// other view is still exported. The add-in's window hook must be released afterwards.
        /// </summary>
        [Fact]
        public void ExistingExportsAreSkippedViewByViewAndTheWindowHookIsReleased()
        {
            using var host = new Host();
            var data = host.Start();
            var options = data.MainModel;
            (options.NwcViewSelectionMode, options.NwcViewSearchString, options.NwcFileNameType, options.OverwriteNwcFile) = (ViewSelectionMode.Multiple, "Export", FileNameType.AppendViewName, false);
            (options.DwgRequired, options.DwgViewSelectionMode, options.DwgViewSearchString, options.DwgFileNameType, options.OverwriteDwgFile) = (true, ViewSelectionMode.Multiple, "Export", FileNameType.AppendViewName, false);
            data.ViewsToKeepVM.ViewNamesToKeep = "Export A, Export B";
            // The names that the add-in looks for: Windows' file names ignore the case of the extension.
            File.WriteAllText(Path.Combine(host.Folder("out/nwc"), "M_Export A.NWC"), "earlier");
            File.WriteAllText(Path.Combine(host.Folder("out/dwg"), "M_Export A.DWG"), "earlier");
            // A hook is set and removed at once to record the handle value available before the
            // batch. Keeping the delegate in a local keeps it alive for both calls.
            NativeMethods.HookProc hook = (code, w, l) => 0;
            nint free = NativeMethods.SetWindowsHookEx(LevelCode.Cbt, hook, 0, 0);
            NativeMethods.UnhookWindowsHookEx(free);

            Run(host, data, host.Model("M.rvt", Building + "<View3D Id=\"7\" Name=\"Export A\" /><View3D Id=\"8\" Name=\"Export B\" />"));

            // Export A already has earlier output with an upper-case extension, so no new file is
            // expected for it.
            Assert.False(File.Exists(Path.Combine(options.NwcFolder, "M_Export A.nwc")));
            Assert.False(File.Exists(Path.Combine(options.DwgFolder, "M_Export A.dwg")));
            Assert.Contains("View: Export B", host.Text(options.NwcFolder, "M_Export B.nwc"));
            Assert.Contains("View: Export B", host.Text(options.DwgFolder, "M_Export B.dwg"));
            // A hook set after the batch is expected to get the same handle as before, which the
            // test reads as the batch's own hook having been released.
            nint next = NativeMethods.SetWindowsHookEx(LevelCode.Cbt, hook, 0, 0);
            NativeMethods.UnhookWindowsHookEx(next);
            Assert.Equal(free, next);
        }

        /// <summary>
        /// A cancel issued once the first file is done must stop the batch before the other two
        /// files.
        /// </summary>
        [Fact]
        public void CancelClickedAfterTheFirstFileStopsTheBatch()
        {
            using var host = new Host();
            var data = host.Start();
            host.AddFile(host.Model("A.rvt", Building));
            host.AddFile(host.Model("B.rvt", Building + "<ViewPlan Id=\"7\" Name=\"Level 2\" />"));
            host.AddFile(host.Model("C.rvt", Building + "<ViewPlan Id=\"7\" Name=\"Level 2\" /><ViewPlan Id=\"8\" Name=\"Level 3\" />"));
            // The cancel fires from the log writer's Changed event once one file has finished.
            Host.PostAndCancelAfterTheFirstFile(PropertyKeys.BatchCommand());

            // Only A's copy may exist; B and C are never saved.
            Assert.Equal(new[] { "A.rvt" }, Directory.GetFiles(data.MainModel.RvtFolder, "*.rvt").Select(Path.GetFileName));
            Assert.False(BatchUtilities.GetLogWriter().IsRunning);
            // A cancelled run must not show the completion message.
            Assert.DoesNotContain("All files have been processed.", host.Dialogs.ToString());
            Assert.Equal(TransmitState.Normal, RvBatchTransmit.App.Session.ProgressStatus);
        }

        /// <summary>
        /// A missing file, a model of another version and an unreadable file are reported without
        /// stopping the run, and the chosen site file is processed before the others.
        /// </summary>
        [Fact]
        public void MissingOtherVersionAndUnreadableFilesAreReportedAndTheSiteFileGoesFirst()
        {
            using var host = new Host();
            var data = host.Start();
            // Small and Site get the same two base points at the origin.
            host.AddFile(host.Model("Small.rvt", Building + Host.BasePoints));
            // Site is added after Small but set as the site file.
            data.FileModel.SelectedSiteFile = host.AddFile(host.Model("Site.rvt", Building + Host.BasePoints + "<Wall Id=\"42\" Name=\"Retaining wall with a long name\" Category=\"OST_Walls\" />"));
            // Added straight to the collection because AddFile reads the file's length, which
            // fails for a file that does not exist.
            data.FileModel.FileCollection.Add(new FileItem { Name = "Missing", LocalPath = Path.Combine(host.Root, "Missing.rvt") });
            // The root attributes say version 2025, so this model is of another Revit version.
            host.AddFile(host.Model("Old.rvt", Building, "Version=\"2025\""));
            string unreadable = Path.Combine(host.Root, "models", "Unreadable.rvt");
            File.WriteAllText(unreadable, "not a model");
            host.AddFile(unreadable);

            RvBatchTransmit.App.CommandHandler.Post(PropertyKeys.BatchCommand());

            var lines = BatchUtilities.GetLogWriter().Lines;
            Assert.Contains($"The input file {Path.Combine(host.Root, "Missing.rvt")} does not exist.", lines);
            // The "cannot be exported" line must appear exactly twice.
            Assert.Equal(2, lines.Count(l => l == "This file cannot be exported."));
            // Exactly one file must hit the unreadable-information message that defers it to the
            // end.
            Assert.Single(lines, "The file information could not be read: the file is tried again at the end.");
            Assert.Equal(new[] { "Site.rvt", "Small.rvt" }, Directory.GetFiles(data.MainModel.RvtFolder, "*.rvt").Select(Path.GetFileName).OrderBy(x => x));
            string log = host.Text(Directory.GetFiles(data.MainModel.RvtFolder, "*.log").Single());
            // The site file's entry must come first in the log even though it was added second.
            Assert.True(log.IndexOf("Processing Site") < log.IndexOf("Processing Small"));
        }
    }
}
