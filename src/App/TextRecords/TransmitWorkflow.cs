/*
 * Provides the steps of a batch transmittal of Revit models: opening each model with the
 * configured detach, workset and link-loading rules, cleaning it up, saving a renamed copy,
 * exporting NWC, IFC and DWG files for selected views, and then saving, synchronising or closing
 * it. All state is static and shared between calls. InitializeOptions builds the save, sync and
 * relinquish option objects, InitializeLogFile sets the log file path that AppendLog writes to,
 * and ViewIdByPath caches one temporary export view per model path so that later formats reuse it.
 * Blocking dialogs are handled in two ways: a ThreadWindowScope created with CloseModalWindows as
 * its callback is kept open around opening and exporting, and OnDialogBoxShowing is attached to
 * Revit's dialog event around steps that raise workset or print dialogs. Progress goes to the UI
 * log writer through WriteLog, and notable problems are also appended to the log file.
 */
using App.CodeTables;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using RvBatchTransmit.Components.Enums;
using RvBatchTransmit.DataModels;
using RvBatchTransmit.Helpers;
using RvBatchTransmit.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

namespace App.TextRecords
{
    internal static class TransmitWorkflow
    {
        /// <summary>
        /// Path of the current run's log file, set by InitializeLogFile. AppendLog writes to this
        /// path, so it must be set before any AppendLog call.
        /// </summary>
        public static string LogFile = null;
        public static string LogHeader = PropertyKeys.LogHeader();
        public static int ProcessCounter;
        /// <summary>
        /// These option objects are created by InitializeOptions and reused by every later open,
        /// save, sync and relinquish call. They stay null until that method has run.
        /// </summary>
        private static OpenOptions transmittedOpenOptions;
        private static SaveAsOptions centralSaveAsOptions;
        private static SaveAsOptions standardSaveAsOptions;
        private static TransactWithCentralOptions transactOptions;
        private static SynchronizeWithCentralOptions syncOptions;
        private static RelinquishOptions relinquishOptions;
        public static bool DismissWarnings = false;
        public static bool DismissErrors = false;
        public static XYZ ProjectBasePoint = null;
        public static XYZ SurveyPoint = null;
        /// <summary>
        /// Read by GetTempDocumentPath to name the placeholder project that CloseDocumentSafely
        /// activates.
        /// </summary>
        private static string tempDocumentName = PropertyKeys.TempDocumentName();
        /// <summary>
        /// Maps a document's PathName to the temporary export view created for it.
        /// SelectViewsForExport reuses that view for later formats instead of creating another.
        /// Entries are only added or overwritten in this class, never removed.
        /// </summary>
        public static Dictionary<string, ElementId> ViewIdByPath = new Dictionary<string, ElementId>();
        /// <summary>
        /// Categories that CreateTemporaryExportView hides in the temporary export view, each only
        /// when the view allows that category to be hidden.
        /// </summary>
        public static List<BuiltInCategory> HiddenCategories = new List<BuiltInCategory>()
        {
            BuiltInCategory.OST_Areas,
            BuiltInCategory.OST_DetailComponents,
            BuiltInCategory.OST_Entourage,
            BuiltInCategory.OST_Mass,
            BuiltInCategory.OST_Planting,
            BuiltInCategory.OST_ShaftOpening,
            BuiltInCategory.OST_Topography,
            BuiltInCategory.OST_RoomSeparationLines,
            BuiltInCategory.OST_MEPSpaceSeparationLines
        };
        /// <summary>
        /// View types that GetViewTypeItems leaves out of the view-type list it builds.
        /// </summary>
        public static List<ViewType> ExcludedViewTypes = new List<ViewType>()
        {
            ViewType.DrawingSheet,
            ViewType.Internal,
            ViewType.ProjectBrowser,
            ViewType.SystemBrowser,
            ViewType.Undefined
        };
        public static int RevitVersion;
        public static bool IsBatchRunning;
        /// <summary>
        /// When true, CloseModalWindows also presses the matching buttons inside the save-file
        /// dialog. The default of false leaves that dialog alone.
        /// </summary>
        public static bool ShouldCloseSaveDialogs = false;

        private static string documentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        private static string documentsLogPath = Path.Combine(documentsFolder, PropertyKeys.DocumentsLogFileName());

        #region # Revit configuration #

        // Sets up the Revit open, save and synchronisation options used by the batch run...
        public static void InitializeOptions()
        {
            // Used only by OpenAndSyncModel. It clears the transmitted state by saving as a new
            // central, opens with every workset closed, and audits the model.
            transmittedOpenOptions = new OpenOptions();
            transmittedOpenOptions.DetachFromCentralOption = DetachFromCentralOption.ClearTransmittedSaveAsNewCentral;
            transmittedOpenOptions.SetOpenWorksetsConfiguration(new WorksetConfiguration(WorksetConfigurationOption.CloseAllWorksets));
            transmittedOpenOptions.Audit = true;

            // A worksharing SaveAsCentral setting makes centralSaveAsOptions save workshared
            // copies as a central model. Backups and compaction are filled in on each call by
            // SaveDocumentCopy.
            WorksharingSaveAsOptions worksharingOptions = new WorksharingSaveAsOptions();
            worksharingOptions.SaveAsCentral = true;

            centralSaveAsOptions = new SaveAsOptions();
            centralSaveAsOptions.SetWorksharingOptions(worksharingOptions);
            centralSaveAsOptions.OverwriteExistingFile = true;

            // Used for copies that are not workshared or whose worksets are being discarded.
            // Overwrite is on, and compaction is set per call.
            standardSaveAsOptions = new SaveAsOptions();
            standardSaveAsOptions.OverwriteExistingFile = true;

            transactOptions = new TransactWithCentralOptions();

            syncOptions = new SynchronizeWithCentralOptions();
            // The shared sync options carry no relinquish settings. SaveDocumentCopy relinquishes
            // separately with relinquishOptions, and SaveOpenDocument builds its own sync options
            // that include them.
            syncOptions.SetRelinquishOptions(null);

            // Every relinquish flag is set: checked-out elements, family worksets, user worksets
            // and view worksets are all released wherever relinquishOptions is used.
            relinquishOptions = new RelinquishOptions(true);
            relinquishOptions.CheckedOutElements = true;
            relinquishOptions.FamilyWorksets = true;
            relinquishOptions.UserWorksets = true;
            relinquishOptions.ViewWorksets = true;
        }

        // Extention to handle writing to log file...
        public static void AppendLog(string message, string prefix = null)
        {
            // Each entry starts on a new line. Without a prefix, the entry begins with the
            // LogTimestamp text; a given prefix takes the place of the timestamp. LogFile must
            // already be set, because a null path makes AppendAllText throw.
            if (prefix == null) File.AppendAllText(LogFile, PropertyKeys.NewLine() + PluginUtilities.LogTimestamp() + message);
            else File.AppendAllText(LogFile, PropertyKeys.NewLine() + prefix + message);
        }

        // Closes all open documents without saving...
        public static void CloseAllDocuments()
        {
            // A failure to close any one document is swallowed, so the loop still tries the
            // remaining documents.
            foreach (Document document in RvBatchTransmit.App.Session.Application.Documents) { try { document.Close(false); } catch (Exception) { } }
        }

        // Returns all pattern matches found in the text...
        public static List<string> ExtractMatches(string text)
        {
            List<string> results = new List<string>();

            // Collects every match of the GuidPattern key in the order found. Text with no match
            // gives an empty list.
            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(text, PropertyKeys.GuidPattern());

            foreach (System.Text.RegularExpressions.Match match in matches) { results.Add(match.Value); }

            return results;
        }

        // Extension to perform all the checks and modifications to the Revit document...
        public static void ProcessDocumentCleanup(MainViewModel viewModel, Document document, FileItem fileItem, ElementId phaseId)
        {
            // Order matters here: sheets and views are purged and deleted first, in their own
            // transaction. The element collection and link cleanup further down then run on the
            // document with those views already gone.
            WriteLog(null, PropertyKeys.CleaningUpViewsAndSheets(), 0);

            #region > Views <

            // Each enabled option adds one list of view ids. The lists are flattened and deleted
            // together in a single transaction, and an empty result is passed on when no option is
            // enabled.
            List<List<ElementId>> viewIdsToDelete = new List<List<ElementId>>();

            // These two purges delete directly through their helpers rather than adding ids to
            // viewIdsToDelete.
            if (viewModel.RvtDeleteViews) CleanupUtilities.PurgeUnusedViews(viewModel, document);
            if (viewModel.RvtDeleteSheets) CleanupUtilities.PurgeUnusedSheets(viewModel, document);

            if (viewModel.PurgeEmptyDraftingViews) viewIdsToDelete.Add(CleanupUtilities.GetEmptyDraftingViews(document));
            if (viewModel.PurgeWipViews || viewModel.PurgeCopiedViews || viewModel.Purge3dViews || viewModel.PurgeDraftingViews || viewModel.PurgeSectionViews)
            { viewIdsToDelete.Add(CleanupUtilities.GetViewsToPurge(document, viewModel)); }
            // The starting view is set before the collected views are deleted.
            if (viewModel.SetStartingView) CleanupUtilities.SetStartingView(document, viewModel.RvtViewName);

            // Removes every collected view id in one transaction named by the PurgeViewsStep key.
            CleanupUtilities.DeleteElementsInTransaction(document, viewIdsToDelete.SelectMany(ids => ids).ToList(), PropertyKeys.PurgeViewsStep());

            if (viewModel.ExplodeArrays) CleanupUtilities.UngroupMatchingGroups(document);
            if (viewModel.PinDatumElems) CleanupUtilities.PinGridsAndLevels(document);
            if (viewModel.CommonLevelsGridsWorkset) CleanupUtilities.MoveLevelsAndGridsToWorkset(document);

            #endregion

            #region > Base point check <

            // The base point check only runs when a FileItem was passed. A changed base point is
            // reported to the UI log and also appended to the log file.
            if (fileItem != null)
            {
                if (CleanupUtilities.HasBasePointChanged(document))
                {
                    string log = PropertyKeys.BasePointDiffers();
                    WriteLog(null, log, 0);
                    AppendLog(log);
                }
            }

            #endregion

            #region > Unplaced rooms and areas, hidden elems, purge <

            WriteLog(null, PropertyKeys.CollectingElements(), 0);
            // This list keeps growing through this region and the links region below. It is
            // deleted in one pass only after the link and CAD changes have run.
            List<List<ElementId>> elementIdsToDelete = new List<List<ElementId>>();

            if (viewModel.PurgeUnplacedRooms) elementIdsToDelete.Add(CleanupUtilities.GetRoomsWithoutLocation(document));
            if (viewModel.PurgeUnplacedAreas) elementIdsToDelete.Add(CleanupUtilities.GetAreasWithoutLocation(document));
            if (viewModel.PurgeHiddenElems) elementIdsToDelete.Add(CleanupUtilities.GetHiddenElements(document));
            if (viewModel.DeleteSecondaryOptions) elementIdsToDelete.Add(CleanupUtilities.GetNonPrimaryDesignOptions(document));

            // Unreferenced elements and elements in hidden worksets are deleted straight away by
            // their helpers; they do not join the pending list.
            if (viewModel.PurgeScopeboxes) CleanupUtilities.DeleteUnreferencedElements(document);
            if (viewModel.ClearHiddenWorksets) CleanupUtilities.DeleteElementsInHiddenWorksets(document);
            if (viewModel.PurgeAreaPlans) elementIdsToDelete.Add(CleanupUtilities.GetCategoriesWithoutPlanViews(document));
            if (viewModel.PurgeViewTemplates || viewModel.PurgeViewFilters)
                elementIdsToDelete.Add(CleanupUtilities.GetUnusedViewFiltersAndTemplates(document, viewModel.PurgeViewTemplates, viewModel.PurgeViewFilters));
            // Phase-based deletion needs both a phase name in the settings and a resolved phaseId.
            // GetPhaseElementIds supplies the elements that belong to the other phases.
            if (viewModel.RvtPhaseName != null && phaseId != null)
            { elementIdsToDelete.Add(GetPhaseElementIds(phaseId, document)); }

            #endregion

            #region > Links, CAD, etc (post-view category purge) <

            WriteLog(null, PropertyKeys.CleaningUpLinksAndCad(), 0);

            // Point clouds, 2D imports, CAD links and Revit link types are removed directly here,
            // before the collected list is deleted.
            if (viewModel.RvtDeletePointCloud) CleanupUtilities.DeletePointCloudInstances(viewModel, document);
            if (viewModel.RvtDelete2dCad) CleanupUtilities.DeleteViewSpecificImports(viewModel, document);
            if (viewModel.RvtDeleteCadLinks) CleanupUtilities.DeleteCadLinkTypes(viewModel, document);

            // Hidden imports join the pending list, while the common CAD workset option reassigns
            // imports and then syncs the CAD link worksets.
            if (viewModel.PurgeInvisibleCad) elementIdsToDelete.Add(CleanupUtilities.GetHiddenImports(document));
            if (viewModel.CommonCadWorkset)
            {
                CleanupUtilities.AssignImportsToWorkset(document);
                CleanupUtilities.SyncCadLinkWorksets(document);
            }

            if (viewModel.RvtDeleteRvtLinks) CleanupUtilities.DeleteRevitLinkTypes(viewModel, document);

            if (viewModel.EnsureRvtLinkTypeWorkset) CleanupUtilities.SyncRevitLinkWorksets(document);
            // The link workset and link path type helpers run on every call whatever the options
            // are; each receives the chosen view-model value.
            CleanupUtilities.ApplyLinkWorkset(document, viewModel.RvtLinkWorkset);
            CleanupUtilities.SetLinkPathType(document, viewModel.RvtLinkType);

            WriteLog(null, PropertyKeys.DeletingCollectedElements(), 0);
            // Deletes every id gathered since the collection step in one transaction named by the
            // PurgeElementsStep key.
            CleanupUtilities.DeleteElementsInTransaction(document, elementIdsToDelete.SelectMany(ids => ids).ToList(), PropertyKeys.PurgeElementsStep());

            #endregion

            #region > Coordination view <

            // The coordination view is created after the deletions, so the elements removed above
            // are already gone when it is made.
            if (viewModel.CreateCoordView)
            {
                CleanupUtilities.CreateIsometricView(document, viewModel.CoordViewName);
            }

            WriteLog(null, PropertyKeys.CleanupDone(), 0);

            #endregion

            // The full purge runs last. PurgeTimesCount is handed to the helper, which controls
            // the repeats.
            if (viewModel.RvtPurge) CleanupUtilities.PurgeUnusedElements(document, viewModel.PurgeTimesCount);
        }

        // Opens a Revit document, optionally editing the transmission data so unwanted links are not loaded...
        public static Document OpenDocumentForExport(MainViewModel viewModel, BasicFileInfo fileInfo, bool canEditTransmissionData, ModelPath modelPath, out TransmissionData transmissionData)
        {
            // A workshared model that will be saved back with SaveChanges keeps its transmission
            // data untouched, so its links load as they normally would.
            bool savesToCentral = fileInfo.IsWorkshared && viewModel.RvtCloseMethod == RvtCloseMethod.SaveChanges;
            transmissionData = null;

            if (canEditTransmissionData && !savesToCentral && (viewModel.RvtDontLoadRvtLinks || viewModel.RvtDontLoadCadLinks))
            {
                // The out parameter gets the data as read from the file, before any edits. It
                // stays null whenever no editing takes place.
                transmissionData = TransmissionData.ReadTransmissionData(modelPath);

                using (TransmissionData editedData = new TransmissionData(transmissionData))
                {
                    // For each external reference, the last saved data is read. A Revit link or
                    // CAD link matching an enabled do-not-load option is given the same path and
                    // path type with loading turned off. Every reference object is disposed before
                    // the loop moves on.
                    foreach (ElementId referenceId in editedData.GetAllExternalFileReferenceIds())
                    {
                        ExternalFileReference reference = editedData.GetLastSavedReferenceData(referenceId);
                        ExternalFileReferenceType referenceType = reference.ExternalFileReferenceType;

                        if ((viewModel.RvtDontLoadRvtLinks && referenceType == ExternalFileReferenceType.RevitLink) ||
                                (viewModel.RvtDontLoadCadLinks && referenceType == ExternalFileReferenceType.CADLink))
                        {
                            editedData.SetDesiredReferenceData(referenceId, reference.GetPath(), reference.PathType, false);
                        }

                        reference.Dispose();
                    }

                    // The edited copy is marked as transmitted before it is written back to the
                    // model file.
                    editedData.IsTransmitted = true;

                    try
                    {
                        // The edited data is written into the model file before it is opened. A
                        // write failure returns null without opening the model.
                        TransmissionData.WriteTransmissionData(modelPath, editedData);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }

            // A model that is not workshared is opened with these plain options. A workshared
            // model replaces them with worksharedOptions below.
            OpenOptions openOptions = new OpenOptions();
            string fileName = Path.GetFileName(ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath));

            if (fileInfo.IsWorkshared)
            {
                OpenOptions worksharedOptions = new OpenOptions();

                // Opening with every workset closed keeps workset content from loading when
                // RvtDontLoadWorksets is set.
                if (viewModel.RvtDontLoadWorksets)
                {
                    WorksetConfiguration worksetConfiguration = new WorksetConfiguration(WorksetConfigurationOption.CloseAllWorksets);
                    worksharedOptions.SetOpenWorksetsConfiguration(worksetConfiguration);
                    worksetConfiguration.Dispose();
                }

                // Local opening keeps the central connection. Any other open method detaches,
                // discarding worksets when RvtDisableWorksets is set and preserving them
                // otherwise.
                if (viewModel.RvtOpenMethod == RvtOpenMethod.Local)
                {
                    WriteLog(null, PropertyKeys.Opening() + fileName + PropertyKeys.AsLocalCopy(), 0);
                    worksharedOptions.DetachFromCentralOption = DetachFromCentralOption.DoNotDetach;
                }
                else
                {
                    WriteLog(null, PropertyKeys.Opening() + fileName + PropertyKeys.DetachedFromCentral(), 0);

                    if (viewModel.RvtDisableWorksets)
                    {
                        worksharedOptions.DetachFromCentralOption = DetachFromCentralOption.DetachAndDiscardWorksets;
                    }
                    else
                    {
                        worksharedOptions.DetachFromCentralOption = DetachFromCentralOption.DetachAndPreserveWorksets;
                    }
                }

                openOptions = worksharedOptions;
            }

            // Audit is switched on for every open, whether or not the model is workshared.
            openOptions.Audit = true;

            Document document = null;

            // This captures the misc. task dialog boxes that appear while opening...
            var windowScope = new ThreadWindowScope(IntPtr.Zero, CloseModalWindows);

            // An open failure is logged to the UI and the log file, and null is returned. Unhook
            // sits in the finally block so the window scope ends on both paths.
            try
            {
                WriteLog(null, PropertyKeys.Opening() + fileName, 0);
                document = RvBatchTransmit.App.Session.Application.OpenDocumentFile(modelPath, openOptions);
            }
            catch (Exception ex)
            {
                WriteLog(null, ex.Message, 0);
                AppendLog(ex.Message);
            }
            finally
            {
                windowScope.Unhook();
            }

            openOptions.Dispose();

            return document;
        }

        // Opens a cloud document and, when detaching, saves it as a new central model in a temporary folder...
        public static Document OpenCloudDocument(ModelPath modelPath, FileItem fileItem, MainViewModel viewModel)
        {
            // Cloud models are always opened with audit on and with a CloudOpenCallback instance.
            OpenOptions openOptions = new OpenOptions() { Audit = true };
            Document document = null;

            WriteLog(null, PropertyKeys.OpeningCloudModel() + fileItem.Name, 0);

            var windowScope = new ThreadWindowScope(IntPtr.Zero, CloseModalWindows);

            // If opening throws, the error is logged and null is returned; the window scope is
            // unhooked in every case.
            try
            {
                document = RvBatchTransmit.App.Session.Application.OpenDocumentFile(modelPath, openOptions, new CloudOpenCallback());
            }
            catch (Exception ex)
            {
                WriteLog(null, ex.Message, 0);
                AppendLog(ex.Message);
                return null;
            }
            finally
            {
                windowScope.Unhook();
            }

            openOptions.Dispose();

            // Background processes will still run after opening, so wait until they have finished before re-saving...

            if (document.IsWorkshared && viewModel.RvtOpenMethod == RvtOpenMethod.Detached)
            {
                // Only workshared models opened in Detached mode are saved again, as a temporary
                // central. All other cloud models are returned as opened, with only a log line.
                WriteLog(null, PropertyKeys.SavingAsTemporaryCentral() + fileItem.Name, 0);

                // Polls once per second for up to 60 attempts, so the wait is at most about 60
                // seconds, and each wait is logged.
                int attempt = 0;
                int maxAttempts = 60;

                while (document.IsBackgroundCalculationInProgress() && attempt < maxAttempts)
                {
                    WriteLog(null, PropertyKeys.WaitingForBackgroundProcesses(), 0);
                    attempt++;
                    Thread.Sleep(1000);
                }

                // If background work is still running after the limit, a warning is logged and the
                // document is returned unsaved. fileItem.TempPath is not assigned on this path.
                if (document.IsBackgroundCalculationInProgress())
                {
                    string log = PropertyKeys.BackgroundProcessesRunAfter() + maxAttempts + PropertyKeys.SecondsNotSaving() + fileItem.Name + PropertyKeys.Dot();
                    WriteLog(null, log, 0);
                    AppendLog(log);
                    return document;
                }

                WorksharingSaveAsOptions worksharingOptions = new WorksharingSaveAsOptions();
                worksharingOptions.SaveAsCentral = true;

                SaveAsOptions saveAsOptions = new SaveAsOptions();
                saveAsOptions.SetWorksharingOptions(worksharingOptions);
                saveAsOptions.OverwriteExistingFile = true;

                // The temporary central goes into a folder under LocalApplicationData. If that
                // folder cannot be created, the full exception is logged and null is returned.
                string tempFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    PropertyKeys.TempFolderName()
                );

                try
                {
                    Directory.CreateDirectory(tempFolder);
                }
                catch (Exception ex)
                {
                    string log = PropertyKeys.CouldNotCreateTempFolder() + tempFolder + PropertyKeys.TempFolderFor() + fileItem.Name + PropertyKeys.Dot();
                    WriteLog(null, log, 0);
                    AppendLog(log);
                    AppendLog(ex.ToString());

                    return null;
                }

                // The name is split on every character that is invalid in file names, empty pieces
                // are dropped, and the rest are joined with TempNameSeparator; for example "A/B"
                // becomes "A" and "B" joined by the separator. A null name, or a result that is
                // blank, falls back to DefaultModelName.
                string safeName = string.Join(PropertyKeys.TempNameSeparator(), (fileItem.Name ?? PropertyKeys.DefaultModelName()).Split(Path.GetInvalidFileNameChars(), StringSplitOptions.RemoveEmptyEntries));
                if (string.IsNullOrWhiteSpace(safeName)) safeName = PropertyKeys.DefaultModelName();

                // The timestamp and a fresh GUID make each temporary path distinct, even for
                // repeated saves of the same model within the same second. The path is stored on
                // the FileItem for the caller.
                fileItem.TempPath = Path.Combine(tempFolder, $"{safeName}{PropertyKeys.TempNameSeparator()}{DateTime.Now.ToString(PropertyKeys.TimestampFormat())}{PropertyKeys.TempNameSeparator()}{Guid.NewGuid().ToString(PropertyKeys.GuidFormat())}{PropertyKeys.RvtExtension()}");

                try
                {
                    // Revit InternalException and other exceptions are logged under different
                    // message keys. Both are also logged in the background and make the method
                    // return null.
                    document.SaveAs(fileItem.TempPath, saveAsOptions);
                }
                catch (Autodesk.Revit.Exceptions.InternalException ex)
                {
                    string log = PropertyKeys.RevitCouldNotSave() + fileItem.Name + PropertyKeys.AsTemporaryCentral();
                    WriteLog(null, log, 0);
                    AppendLog(log);
                    AppendLog(ex.ToString());
                    ex.LogExceptionInBackground(false, PropertyKeys.OpenCloudDocumentStep());
                    return null;
                }
                catch (Exception ex)
                {
                    string log = PropertyKeys.CouldNotSave() + fileItem.Name + PropertyKeys.AsTemporaryCentral();
                    WriteLog(null, log, 0);
                    AppendLog(log);
                    AppendLog(ex.ToString());
                    ex.LogExceptionInBackground(false, PropertyKeys.OpenCloudDocumentStep());
                    return null;
                }
            }
            else
            {
                WriteLog(null, PropertyKeys.OpenedCloudModel() + fileItem.Name, 0);
            }

            return document;
        }

        // Extension to setup options and save the new file...
        public static void SaveDocumentCopy(MainViewModel viewModel, BasicFileInfo fileInfo, Document document, string baseName, bool requiresWorksharing)
        {
            // centralSaveAsOptions, standardSaveAsOptions and the sync and relinquish options must
            // already exist, so InitializeOptions has to run before this method.
            WriteLog(null, PropertyKeys.SavingTransmittalCopy(), 0);

            bool cloudWorksharingEnabled = false;

            // A model that is not workshared but must be is only saved when ForceCloudWorksharing
            // enables cloud worksharing. Otherwise the method logs and returns without writing a
            // copy.
            if (!document.IsWorkshared && requiresWorksharing)
            {
                if (viewModel.ForceCloudWorksharing)
                {
                    WriteLog(null, PropertyKeys.EnablingCloudWorksharing(), 0);
                    document.EnableCloudWorksharing();
                    cloudWorksharingEnabled = true;
                }
                else
                {
                    string log = PropertyKeys.ModelNotWorkshared();
                    WriteLog(null, log, 0);
                    AppendLog(log);
                    return;
                }
            }
            else if (document.IsWorkshared)
            {
                // Models that are already workshared have their closed user worksets opened before
                // saving.
                EnsureWorksetsOpened(document);
            }

            // New projects fail to save to the cloud unless there is at least one printable view.
            FilteredElementCollector viewCollector = new FilteredElementCollector(document).OfClass(typeof(View))
                .WhereElementIsNotElementType();

            // Counts the printable views. When there are none, a sheet with no title block is
            // created and named with the TransmittalSheetName key.
            int printableViewCount = viewCollector.Cast<View>().Where(view => view.CanBePrinted).Count();

            if (printableViewCount == 0)
            {
                using (Transaction transaction = new Transaction(document, PropertyKeys.CreateSheetTransaction()))
                {
                    transaction.Start();
                    ViewSheet sheet = ViewSheet.Create(document, ElementId.InvalidElementId);
                    sheet.Name = PropertyKeys.TransmittalSheetName();
                    transaction.Commit();
                }
            }

            viewCollector.Dispose();

            // Keeps the first RvtNameFieldCount fields of baseName split at '-' and joins them
            // with the NameFieldSeparator key. For "AB-CD-EF-01" with a count of 2, the fields
            // kept are "AB" and "CD"; a count above the number of fields keeps them all, and a
            // count of 0 leaves an empty name.
            string outputName = string.Join(PropertyKeys.NameFieldSeparator(), baseName.Split('-').Take(viewModel.RvtNameFieldCount));

            string prefix = viewModel.RvtPrefix;

            // Prefix and suffix are attached with RvtSeparator only when they are not blank.
            if (prefix != null && !string.IsNullOrWhiteSpace(prefix))
            {
                outputName = $"{prefix}{viewModel.RvtSeparator}{outputName}";
            }

            string suffix = viewModel.RvtSuffix;

            if (suffix != null && !string.IsNullOrWhiteSpace(suffix))
            {
                outputName = $"{outputName}{viewModel.RvtSeparator}{suffix}";
            }

            // The folder must exist, otherwise saving will fail...

            if (!Directory.Exists(viewModel.RvtFolder))
            {
                Directory.CreateDirectory(viewModel.RvtFolder);
            }

            // When the file exists and overwriting is off, only a log line is written: no save, no
            // sync and no size check take place.
            string outputPath = Path.Combine(viewModel.RvtFolder, outputName + PropertyKeys.RvtExtension());

            if (!viewModel.OverwriteRvtFile && File.Exists(outputPath))
            {
                WriteLog(null, PropertyKeys.CopyExists(), 0);
            }
            else
            {
                // The central save branch is taken for workshared models that are either in the
                // cloud or keeping their worksets. Backup count and compaction are written into
                // the shared static options on each call.
                if (document.IsWorkshared && (document.IsModelInCloud || !viewModel.RvtDisableWorksets))
                {
                    centralSaveAsOptions.MaximumBackups = viewModel.RvtBackUpCount;
                    centralSaveAsOptions.Compact = viewModel.RvtCompactFile;

                    try
                    {
                        // A failed save is logged and ends the method, which skips sync,
                        // relinquish and the size check.
                        document.SaveAs(outputPath, centralSaveAsOptions);
                    }
                    catch (Exception ex)
                    {
                        WriteLog(null, PropertyKeys.SavingCopyFailed(), 0);
                        ex.LogException(false, null);
                        return;
                    }

                    // Synchronising is skipped when cloud worksharing was switched on in this same
                    // call. Ownership is relinquished after every central save in this branch.
                    if (!cloudWorksharingEnabled)
                    {
                        document.SynchronizeWithCentral(transactOptions, syncOptions);
                    }

                    WorksharingUtils.RelinquishOwnership(document, relinquishOptions, transactOptions);
                }
                else
                {
                    standardSaveAsOptions.Compact = viewModel.RvtCompactFile;

                    try
                    {
                        document.SaveAs(outputPath, standardSaveAsOptions);
                    }
                    catch (Exception ex)
                    {
                        WriteLog(null, PropertyKeys.SavingCopyFailed(), 0);
                        ex.LogException(false, null);
                        return;
                    }
                }

                if (viewModel.RvtCheckFileSize)
                {
                    // The size is taken in megabytes, rounded to two places; for example,
                    // 157,286,400 bytes divided by 1024 twice gives 150.00. A size over
                    // RvtMaxFileSize is only logged; the file is kept.
                    double fileSizeMb = Math.Round(new FileInfo(outputPath).Length / 1024f / 1024f, 2);

                    if (fileSizeMb > viewModel.RvtMaxFileSize)
                    {
                        string log = PropertyKeys.CopyLargerThan() + viewModel.RvtMaxFileSize + PropertyKeys.Megabytes();
                        WriteLog(null, log, 0);
                        AppendLog(log);
                    }
                }
            }
        }

        // Opens closed user worksets by placing and deleting a temporary wall on each of them...
        public static void EnsureWorksetsOpened(Document document)
        {
            // The UIDocument is needed only for ShowElements inside the loop.
            UIDocument uiDocument = new UIDocument(document);
            FilteredElementCollector levelCollector = new FilteredElementCollector(document).OfClass(typeof(Level));

            // Without a level no temporary wall can be placed, so the method only logs and no
            // worksets are opened.
            if (levelCollector.GetElementCount() == 0)
            {
                WriteLog(null, PropertyKeys.NoLevelForWorksets(), 0);
            }
            else
            {
                // The first level the collector returns is used for every temporary wall.
                ElementId levelId = levelCollector.ToElementIds().First();
                // While the loop runs, task dialogs whose message contains the workset text are
                // accepted by OnDialogBoxShowing. The handler is removed in finally, even when an
                // exception is thrown.
                RvBatchTransmit.App.Session.UiControlledApplication.DialogBoxShowing += OnDialogBoxShowing;
                try
                {
                    // A single group contains one transaction per closed user workset. Assimilate
                    // merges them all into one undo entry.
                    using (TransactionGroup transactionGroup = new TransactionGroup(document))
                    {
                        using (Transaction transaction = new Transaction(document))
                        {
                            transactionGroup.Start(PropertyKeys.OpenWorksetsTransaction());

                            FilteredWorksetCollector worksetCollector = new FilteredWorksetCollector(document).OfKind(WorksetKind.UserWorkset);

                            foreach (Workset workset in worksetCollector.ToWorksets())
                            {
                                if (!workset.IsOpen)
                                {
                                    transaction.Start(PropertyKeys.OpenWorksetTransaction());

                                    // The wall runs one unit along X from the origin. It is moved
                                    // to the workset, shown, and then deleted in the same
                                    // transaction, so nothing remains in the model.
                                    Line line = Line.CreateBound(XYZ.Zero, XYZ.BasisX);
                                    Wall wall = Wall.Create(document, line, levelId, false);
                                    ElementId wallId = wall.Id;
                                    Parameter worksetParameter = wall.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);

                                    // When the workset parameter cannot be set, the wall stays on
                                    // its default workset for that pass.
                                    if (PluginUtilities.IsSettable(worksetParameter)) worksetParameter.Set(workset.Id.IntegerValue);

                                    List<ElementId> elementIds = new List<ElementId>();
                                    elementIds.Add(wallId);
                                    uiDocument.ShowElements(elementIds);

                                    document.Delete(wallId);

                                    transaction.Commit();
                                }
                            }

                            transactionGroup.Assimilate();
                        }
                    }
                }
                finally
                {
                    RvBatchTransmit.App.Session.UiControlledApplication.DialogBoxShowing -= OnDialogBoxShowing;
                }
            }
        }

        // Accepts the task dialogs whose message matches the expected text...
        public static void OnDialogBoxShowing(object sender, DialogBoxShowingEventArgs e)
        {
            // Only task dialogs whose message contains the WorksetDialogText key are answered with
            // Ok. Every other dialog is left for Revit or other handlers.
            if (e is TaskDialogShowingEventArgs taskDialogArgs)
            {
                if (taskDialogArgs.Message.Contains(PropertyKeys.WorksetDialogText()))
                {
                    taskDialogArgs.OverrideResult((int)TaskDialogResult.Ok);
                }
            }
        }

        // Gets the first 3D view family type, used for temporary views...
        public static ElementId Find3dViewFamilyTypeId(Document document)
        {
            // Returns the first three-dimensional view family type in collector order, or null
            // when the document has none.
            foreach (ViewFamilyType viewFamilyType in new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)))
            {
                if (viewFamilyType.ViewFamily == ViewFamily.ThreeDimensional) return viewFamilyType.Id;
            }

            return null;
        }

        #endregion

        #region # Getting views #

        // Gets a list of views to apply specific exports to, based on user-provided options from view name fields within settings...
        public static List<View> SelectViewsForExport(MainViewModel viewModel, Document document, ElementId phaseId, FileExtension extension)
        {
            // Settings are read for the requested format only. Any other extension keeps Single
            // mode with no name and no search text, so it goes straight to the fallback view.
            string viewName = null;
            string searchText = null;
            bool abortIfNotFound = false;
            bool caseSensitive = false;

            List<View> views = new List<View>();

            ViewSelectionMode selectionMode = ViewSelectionMode.Single;

            if (extension == FileExtension.IFC)
            {
                selectionMode = viewModel.IfcViewSelectionMode;
                abortIfNotFound = viewModel.IfcAbortIfViewNotFound;
                caseSensitive = viewModel.IfcCaseSensitiveViewName;

                // In Single mode only the view name is used; in any other mode only the search
                // string is used.
                if (viewModel.IfcViewSelectionMode == ViewSelectionMode.Single) viewName = viewModel.IfcViewName;
                else searchText = viewModel.IfcViewSearchString;
            }
            else if (extension == FileExtension.NWC)
            {
                selectionMode = viewModel.NwcViewSelectionMode;
                abortIfNotFound = viewModel.NwcAbortIfViewNotFound;
                caseSensitive = viewModel.NwcCaseSensitiveViewName;

                if (viewModel.NwcViewSelectionMode == ViewSelectionMode.Single) viewName = viewModel.NwcViewName;
                else searchText = viewModel.NwcViewSearchString;
            }
            else if (extension == FileExtension.DWG)
            {
                selectionMode = viewModel.DwgViewSelectionMode;
                abortIfNotFound = viewModel.DwgAbortIfViewNotFound;
                caseSensitive = viewModel.DwgCaseSensitiveViewName;

                if (viewModel.DwgViewSelectionMode == ViewSelectionMode.Single) viewName = viewModel.DwgViewName;
                else searchText = viewModel.DwgViewSearchString;
            }

            // Blank names are ignored. A name that matches no view is reported to the UI log only,
            // and the fallback below then applies.
            if (viewName != null && viewName.Trim().Length > 0)
            {
                View view = FindViewByName(document, viewName, caseSensitive);

                if (view != null)
                {
                    WriteLog(null, string.Format(PropertyKeys.ExportingView(), viewName), 0);
                    views.Add(view);
                }
                else
                {
                    string log = string.Format(PropertyKeys.ViewNotFound(), viewName);
                    WriteLog(null, log, 0);
                }
            }

            if (searchText != null && searchText.Trim().Length > 0)
            {
                // FindViewsContaining applies none of the printable, template or detail-level
                // filters that FindViewByName uses.
                views.AddRange(FindViewsContaining(document, searchText, caseSensitive));
            }

            // An empty list is returned only when the abort setting is on. Otherwise the view
            // cached for this PathName is reused, or a temporary export view is created, and that
            // view records itself in the cache.
            if (!views.Any())
            {
                if (abortIfNotFound) return views;

                if (ViewIdByPath.TryGetValue(document.PathName, out ElementId elementId))
                    views.Add(document.GetElement(elementId) as View);
                else
                    views.Add(CreateTemporaryExportView(document, phaseId));
            }

            // Single mode caps the list at one view, so at most one export is made.
            if (selectionMode == ViewSelectionMode.Single) views = views.Take(1).ToList();

            return views;
        }

        // Creates a temporary isometric view for export, with the given phase and a phase filter applied...
        private static View CreateTemporaryExportView(Document document, ElementId phaseId)
        {
            // The isometric view takes the first 3D view family type. Every change to the view
            // happens inside this one transaction.
            ElementId viewFamilyTypeId = Find3dViewFamilyTypeId(document);

            using (Transaction transaction = new Transaction(document, PropertyKeys.CreateExportViewTransaction()))
            {
                transaction.Start();

                View3D view = View3D.CreateIsometric(document, viewFamilyTypeId);

                // Any view template is removed before the visibility and phase settings are
                // changed on the view.
                ElementId templateId = view.ViewTemplateId;

                if (templateId != null && templateId != ElementId.InvalidElementId)
                {
                    view.ViewTemplateId = ElementId.InvalidElementId;
                }

                // Point clouds, imports, annotation, coordination model handles and analytical
                // categories are hidden as groups. HiddenCategories are then hidden one by one
                // where allowed.
                view.ArePointCloudsHidden = true;
                view.AreImportCategoriesHidden = true;
                view.AreAnnotationCategoriesHidden = true;
                view.AreCoordinationModelHandlesHidden = true;
                view.AreAnalyticalModelCategoriesHidden = true;

                foreach (BuiltInCategory category in HiddenCategories)
                {
                    ElementId categoryId = new ElementId(category);
                    if (view.CanCategoryBeHidden(categoryId)) view.SetCategoryHidden(categoryId, true);
                }

                // The export phase is applied when the parameter can be set. Otherwise the failure
                // is logged to both logs and the view keeps its default phase.
                Parameter phaseParameter = view.get_Parameter(BuiltInParameter.VIEW_PHASE);

                if (PluginUtilities.IsSettable(phaseParameter))
                {
                    phaseParameter.Set(phaseId);
                }
                else
                {
                    string log = PropertyKeys.ExportViewPhaseNotSet();
                    WriteLog(null, log, 0);
                    AppendLog(log);
                }

                // A new phase filter is named by the current time. It shows existing and new
                // elements by category, and hides demolished and temporary ones.
                PhaseFilter phaseFilter = PhaseFilter.Create(document, DateTime.Now.ToString(PropertyKeys.PhaseFilterNameFormat()));
                phaseFilter.SetPhaseStatusPresentation(ElementOnPhaseStatus.Existing, PhaseStatusPresentation.ShowByCategory);
                phaseFilter.SetPhaseStatusPresentation(ElementOnPhaseStatus.New, PhaseStatusPresentation.ShowByCategory);
                phaseFilter.SetPhaseStatusPresentation(ElementOnPhaseStatus.Demolished, PhaseStatusPresentation.DontShow);
                phaseFilter.SetPhaseStatusPresentation(ElementOnPhaseStatus.Temporary, PhaseStatusPresentation.DontShow);

                Parameter phaseFilterParameter = view.get_Parameter(BuiltInParameter.VIEW_PHASE_FILTER);

                if (PluginUtilities.IsSettable(phaseFilterParameter))
                {
                    phaseFilterParameter.Set(phaseFilter.Id);
                }
                else
                {
                    string log = PropertyKeys.ExportViewPhaseFilterNotSet();
                    WriteLog(null, log, 0);
                    AppendLog(log);
                }

                // The document is regenerated before the view id is cached and the transaction
                // committed.
                document.Regenerate();

                // Later calls of SelectViewsForExport for the same PathName find this view through
                // the cache.
                ViewIdByPath[document.PathName] = view.Id;

                transaction.Commit();
                WriteLog(null, PropertyKeys.CreatedExportView(), 0);
                return view;
            }
        }

        // Gets the elements created after the given phase or demolished up to and including it...
        public static List<ElementId> GetPhaseElementIds(ElementId phaseId, Document document)
        {
            // Phases are walked in the document's order and split at the chosen phase. For phases
            // P1, P2, P3, P4 with P2 chosen, P1 and P2 go to currentAndEarlierPhaseIds and P3 and
            // P4 go to laterPhaseIds. If phaseId matches no phase, every phase lands in the
            // earlier list, so only demolished elements are collected.
            PhaseArray phases = document.Phases;

            List<ElementId> elementIds = new List<ElementId>();

            List<int> laterPhaseIds = new List<int>();
            List<int> currentAndEarlierPhaseIds = new List<int>();

            bool phaseFound = false;

            foreach (Phase phase in phases)
            {
                // Ids are compared by their integer values through ElementIdConverter.
                if (ElementIdConverter.GetIntegerValue(phase.Id) == ElementIdConverter.GetIntegerValue(phaseId))
                {
                    phaseFound = true;
                    currentAndEarlierPhaseIds.Add(ElementIdConverter.GetIntegerValue(phase.Id));
                }
                else if (phaseFound)
                {
                    laterPhaseIds.Add(ElementIdConverter.GetIntegerValue(phase.Id));
                }
                else
                {
                    currentAndEarlierPhaseIds.Add(ElementIdConverter.GetIntegerValue(phase.Id));
                }
            }

            // Every non-type element is checked. It is collected when it was created in a later
            // phase, or demolished in the chosen phase or an earlier one.
            foreach (Element element in new FilteredElementCollector(document).WhereElementIsNotElementType())
            {
                ElementId createdPhaseId = element.CreatedPhaseId;
                if (createdPhaseId != null && laterPhaseIds.Contains(ElementIdConverter.GetIntegerValue(createdPhaseId))) elementIds.Add(element.Id);

                ElementId demolishedPhaseId = element.DemolishedPhaseId;
                if (demolishedPhaseId != null && currentAndEarlierPhaseIds.Contains(ElementIdConverter.GetIntegerValue(demolishedPhaseId))) elementIds.Add(element.Id);
            }

            return elementIds;
        }

        #endregion

        #region # Export file types #

        // Extension to export the document to nwc...
        public static void ExportNavisworks(MainViewModel viewModel, Document document, string baseName, ElementId phaseId)
        {
            // The options are built before the views are chosen, so ExportScope holds the scope
            // selected in the settings.
            WriteLog(null, PropertyKeys.ExportingNwc(), 0);

            NavisworksExportOptions exportOptions = CreateNavisworksOptions(viewModel);
            List<View> views = SelectViewsForExport(viewModel, document, phaseId, FileExtension.NWC);

            if (!views.Any())
            {
                if (viewModel.NwcAbortIfViewNotFound)
                {
                    WriteLog(null, PropertyKeys.NoViewForNwc(), 0);
                    return;
                }
                else
                    exportOptions.ExportScope = NavisworksExportScope.Model;
            }

            // The print setting is reset inside a transaction while OnDialogBoxShowing is
            // attached. The handler is removed in finally, even if the reset throws.
            RvBatchTransmit.App.Session.UiControlledApplication.DialogBoxShowing += OnDialogBoxShowing;
            try
            {
                using (Transaction transaction = new Transaction(document, PropertyKeys.ResetPrintSettingTransaction()))
                {
                    // Resets the current print setting to the in-session setting; needs to be within a transaction...

                    transaction.Start();

                    PrintManager printManager = document.PrintManager;
                    printManager.PrintSetup.CurrentPrintSetting = printManager.PrintSetup.InSession;

                    transaction.Commit();
                    printManager.Dispose();
                }
            }
            finally
            {
                RvBatchTransmit.App.Session.UiControlledApplication.DialogBoxShowing -= OnDialogBoxShowing;
            }

            // A single window scope covers every export in the loop and is unhooked once the loop
            // ends.
            var windowScope = new ThreadWindowScope(IntPtr.Zero, CloseModalWindows);

            foreach (View view in views)
            {
                // View scope exports each view by its id. Any other scope becomes Model, so every
                // selected view then yields a whole-model export written to a path built from that
                // view's name.
                if (exportOptions.ExportScope == NavisworksExportScope.View)
                {
                    exportOptions.ViewId = view.Id;
                    WriteLog(null, PropertyKeys.ExportingNwcOfView() + view.Name + PropertyKeys.Dot(), 0);
                }
                else
                {
                    exportOptions.ExportScope = NavisworksExportScope.Model;
                    WriteLog(null, PropertyKeys.ExportingWholeModel(), 0);
                }

                string filePath = BuildExportFilePath(viewModel, baseName, view.Name, FileExtension.NWC);

                string fileName = Path.GetFileNameWithoutExtension(filePath);
                string folder = Path.GetDirectoryName(filePath);

                // An existing file is skipped when overwriting is off, and the loop moves on to
                // the next view.
                if (!viewModel.OverwriteNwcFile && File.Exists(filePath))
                {
                    WriteLog(null, PropertyKeys.NwcFileExists(), 0);
                    continue;
                }

                try
                {
                    // A failed export is logged and stops the loop, so no further views are
                    // exported.
                    document.Export(folder, fileName, exportOptions);
                }
                catch (Exception ex)
                {
                    WriteLog(null, PropertyKeys.NwcExportFailed(), 0);
                    ex.LogException(false, null);
                    break;
                }
            }

            windowScope.Unhook();
        }

        // Extension to create the NWC export options...
        private static NavisworksExportOptions CreateNavisworksOptions(MainViewModel viewModel)
        {
            // Boolean settings are copied straight from the view model onto the matching export
            // options.
            NavisworksExportOptions exportOptions = new NavisworksExportOptions();

            exportOptions.ConvertLights = viewModel.NwcConvertLights;
            exportOptions.FacetingFactor = viewModel.NwcFacetingFactor;
            exportOptions.ConvertLinkedCADFormats = viewModel.NwcConvertCAD;
            exportOptions.ExportParts = viewModel.NwcConvertParts;
            exportOptions.ExportElementIds = viewModel.NwcConvertIDs;
            exportOptions.ConvertElementProperties = viewModel.NwcConvertProps;
            exportOptions.ExportLinks = viewModel.NwcConvertLinks;
            exportOptions.ExportRoomAsAttribute = viewModel.NwcConvertRooms;
            exportOptions.DivideFileIntoLevels = viewModel.NwcDivideIntoLevels;
            exportOptions.ExportRoomGeometry = viewModel.NwcExportRooms;
            exportOptions.FindMissingMaterials = viewModel.NwcFindMaterials;

            // These are ComboBoxes - selected index only...
            exportOptions.Parameters = viewModel.NwcParamOptions[viewModel.NwcParamSelectedIndex];
            // Coordinates and scope, like Parameters above, are taken from lists at the selected
            // combo-box index, so an index outside its list throws.
            exportOptions.Coordinates = viewModel.NwcCoordinates[viewModel.NwcCoordinatesSelectedIndex];
            exportOptions.ExportScope = viewModel.NwcScopes[viewModel.NwcScopeSelectedIndex];

            return exportOptions;
        }

        // Extension to export the document to ifc...
        public static void ExportIfc(MainViewModel viewModel, Document document, string baseName, ElementId phaseId)
        {
            // The document is passed to SelectViewsForExport together with the phase, which is
            // used if a temporary export view has to be created.
            WriteLog(null, PropertyKeys.ExportingIfc(), 0);
            List<View> views = SelectViewsForExport(viewModel, document, phaseId, FileExtension.IFC);

            if (!views.Any())
            {
                if (viewModel.IfcAbortIfViewNotFound)
                {
                    WriteLog(null, PropertyKeys.NoViewForIfc(), 0);
                    return;
                }
                else
                    WriteLog(null, PropertyKeys.ExportingWholeModel(), 0);
            }

            // The header, address and classification are written into the document before any IFC
            // export is made.
            IfcSetupOperations.WriteHeader(document);
            IfcSetupExtras.WriteAddress(document);
            IfcDefaultsOperations.WriteClassification(document);

            // Look up the user-defined phase by name...

            string phaseIdText = null;
            // The phase name is trimmed and compared case-insensitively via ToLower; the first
            // matching phase wins. Its element id text goes into the options, and no match leaves
            // phaseIdText null, so the model's own phase is used.
            string phaseName = viewModel.IfcPhaseName;
            if (phaseName != null)
            {
                phaseName = phaseName.Trim();

                PhaseArray phases = document.Phases;

                foreach (Phase phase in phases)
                {
                    if (phase.Name.ToLower() == phaseName.ToLower())
                    {
                        phaseIdText = phase.Id.ToString();
                        WriteLog(null, PropertyKeys.IfcPhaseFound(), 0);
                        break;
                    }
                }

                phases.Dispose();
            }

            IFCExportOptions exportOptions = CreateIfcOptions(viewModel, phaseIdText, phaseName);

            // Every export runs inside one transaction that is committed after the loop. A failed
            // export returns from inside the using block, leaving the transaction uncommitted.
            using (Transaction transaction = new Transaction(document, PropertyKeys.ExportIfcTransaction()))
            {
                transaction.Start();

                foreach (View view in views)
                {
                    string filePath = BuildExportFilePath(viewModel, baseName, view.Name, FileExtension.IFC);

                    string fileName = Path.GetFileNameWithoutExtension(filePath);
                    string folder = Path.GetDirectoryName(filePath);

                    // An existing file is skipped when overwriting is off, and the loop moves on
                    // to the next view.
                    if (!viewModel.OverwriteIfcFile && File.Exists(filePath))
                    {
                        WriteLog(null, PropertyKeys.IfcFileExists(), 0);
                        continue;
                    }

                    // Each export is limited to the current view through FilterViewId.
                    exportOptions.FilterViewId = view.Id;

                    WriteLog(null, PropertyKeys.ExportingIfcOfView() + view.Name + PropertyKeys.Dot(), 0);

                    try
                    {
                        document.Export(folder, fileName, exportOptions);
                    }
                    catch (Exception ex)
                    {
                        WriteLog(null, PropertyKeys.IfcExportFailed(), 0);
                        ex.LogException(false, null);
                        return;
                    }
                }

                transaction.Commit();
            }

            exportOptions.Dispose();
        }

        // Extension to handle the export file naming convention...
        private static string BuildExportFilePath(MainViewModel viewModel, string baseName, string viewName, FileExtension extension)
        {
            // Settings are read for the requested format only. Any other extension keeps these
            // defaults.
            int nameFieldCount = 0;
            string prefix = null;
            string suffix = null;
            string separator = null;
            string folder = null;

            FileNameType fileNameType = FileNameType.SameFileName;

            ViewSelectionMode selectionMode = ViewSelectionMode.Single;

            if (extension == FileExtension.IFC)
            {
                prefix = viewModel.IfcPrefix;
                suffix = viewModel.IfcSuffix;
                folder = viewModel.IfcFolder;
                separator = viewModel.IfcSeparator;
                fileNameType = viewModel.IfcFileNameType;
                nameFieldCount = viewModel.IfcNameFieldCount;
                selectionMode = viewModel.IfcViewSelectionMode;
            }
            else if (extension == FileExtension.NWC)
            {
                prefix = viewModel.NwcPrefix;
                suffix = viewModel.NwcSuffix;
                folder = viewModel.NwcFolder;
                separator = viewModel.NwcSeparator;
                fileNameType = viewModel.NwcFileNameType;
                nameFieldCount = viewModel.NwcNameFieldCount;
                selectionMode = viewModel.NwcViewSelectionMode;
            }
            else if (extension == FileExtension.DWG)
            {
                prefix = viewModel.DwgPrefix;
                suffix = viewModel.DwgSuffix;
                folder = viewModel.DwgFolder;
                separator = viewModel.DwgSeparator;
                fileNameType = viewModel.DwgFileNameType;
                nameFieldCount = viewModel.DwgNameFieldCount;
                selectionMode = viewModel.DwgViewSelectionMode;
            }

            // Take the first fields of the name, split at the separator...
            if (!string.IsNullOrEmpty(separator) && nameFieldCount > 0)
            {
                // Keeps the first nameFieldCount fields split at the separator. For "AB-CD-EF-01"
                // with separator "-" and a count of 2, the name becomes "AB-CD". An empty
                // separator or a count of 0 leaves baseName unchanged.
                string[] fields = baseName.Split(new string[] { separator }, StringSplitOptions.None);

                baseName = string.Join(separator, fields.Take(nameFieldCount));
            }

            // Prefix and suffix are added only when they are not blank, joined with the separator.
            // A null separator contributes nothing, so "P" and "AB-CD" would become "PAB-CD".
            if (!string.IsNullOrWhiteSpace(prefix))
            {
                baseName = $"{prefix}{separator}{baseName}";
            }
            if (!string.IsNullOrWhiteSpace(suffix))
            {
                baseName = $"{baseName}{separator}{suffix}";
            }
            // In Multiple mode, AppendViewName adds the safe view name to the file name, while
            // SameFileName keeps the file name and puts each view's file in a subfolder named
            // after the view.
            if (selectionMode == ViewSelectionMode.Multiple)
            {
                string safeViewName = PluginUtilities.ToSafeFileName(viewName);

                if (fileNameType == FileNameType.AppendViewName)
                {
                    baseName = $"{baseName}{separator}{safeViewName}";
                }
                else if (fileNameType == FileNameType.SameFileName)
                {
                    folder = Path.Combine(folder, safeViewName);
                }
            }

            // The target folder is created when missing, so the export has somewhere to write.
            Directory.CreateDirectory(folder);

            // The enum name, such as IFC, follows the Dot key as the file extension.
            return Path.Combine(folder, $"{baseName}{PropertyKeys.Dot()}{extension}");
        }

        // Extension to create IFC export options from settings...
        private static IFCExportOptions CreateIfcOptions(MainViewModel viewModel, string phaseIdText, string phaseName)
        {
            // The version and space boundary level come from lists at the selected combo-box
            // indexes.
            IFCExportOptions exportOptions = new IFCExportOptions();

            exportOptions.FileVersion = viewModel.IfcVersions[viewModel.IfcVersionSelectedIndex].Version;
            exportOptions.SpaceBoundaryLevel = viewModel.IfcSpaceBoundariesLevels[viewModel.IfSpaceLevelSelectedIndex].Id;

            exportOptions.WallAndColumnSplitting = viewModel.IfcSplitByLevel;

            // AddOption takes strings, so each boolean setting is passed as its ToString form,
            // "True" or "False".
            exportOptions.AddOption(PropertyKeys.IfcOption_SitePlacement(), viewModel.IfcCoordBaseTypes[viewModel.IfcCoordBaseSelectedIndex].Id.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_IncludeSteelElements(), viewModel.IfcIncludeSteelElems.ToString());

            // The active phase option is added only when ExportIfc matched a phase by name.
            if (phaseIdText != null)
            {
                WriteLog(null, PropertyKeys.IfcPhasePrefix() + phaseName, 0);
                exportOptions.AddOption(PropertyKeys.IfcOption_ActivePhase(), phaseIdText);
            }
            else
            {
                WriteLog(null, PropertyKeys.IfcPhaseOfModel(), 0);
            }

            exportOptions.AddOption(PropertyKeys.IfcOption_Export2DElements(), viewModel.IfcExport2DPlanElems.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_ExportLinkedFiles(), viewModel.IfcLinksToSeparateFiles.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_VisibleElementsOfCurrentView(), viewModel.IfcExportOnlyVisibleElems.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_ExportRoomsInView(), viewModel.IfcExportRoomsIn3DViews.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_ExportInternalRevit(), viewModel.IfcExportRevitPropSets.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_ExportIFCCommonPropertySets(), viewModel.IfcExportCommonPropSets.ToString());
            exportOptions.ExportBaseQuantities = viewModel.IfcExportBaseQuantities;
            exportOptions.AddOption(PropertyKeys.IfcOption_ExportSchedulesAsPsets(), viewModel.IfcExportSchedulesAsPropSets.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_ExportSpecificSchedules(), viewModel.IfcFilterSchedulesByName.ToString());

            // The user property set and parameter mapping options are added only when their file
            // paths are set.
            if (viewModel.IfcPropSetsFilePath != null)
            {
                exportOptions.AddOption(PropertyKeys.IfcOption_ExportUserDefinedPsets(), viewModel.IfcExportUserPropSets.ToString());
                exportOptions.AddOption(PropertyKeys.IfcOption_ExportUserDefinedPsetsFileName(), viewModel.IfcPropSetsFilePath);
            }

            if (viewModel.IfcMappingTableFilePath != null)
            {
                exportOptions.AddOption(PropertyKeys.IfcOption_ExportUserDefinedParameterMapping(), viewModel.IfcExportParamMappingTable.ToString());
                exportOptions.AddOption(PropertyKeys.IfcOption_ExportUserDefinedParameterMappingFileName(), viewModel.IfcMappingTableFilePath);
            }

            exportOptions.AddOption(PropertyKeys.IfcOption_TessellationLevelOfDetail(), viewModel.IfcDetailLevel[viewModel.IfcDetailLevelSelectedIndex].Value.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_ExportPartsAsBuildingElements(), viewModel.IfcExportParts.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_ExportSolidModelRep(), viewModel.IfcAllowSolidModel.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_UseActiveViewGeometry(), viewModel.IfcUseActiveViewForGeometry.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_UseFamilyAndTypeNameForReference(), viewModel.IfcReferenceFamAndTypeNames.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_Use2DRoomBoundaryForVolume(), viewModel.IfcUse2dRoomBoundaries.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_IncludeSiteElevation(), viewModel.IfcIncludeIfcSite.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_ExportBoundingBox(), viewModel.IfcExportBoundingBox.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_UseOnlyTriangulation(), viewModel.IfcKeepTriangulation.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_UseTypeNameOnlyForIfcType(), viewModel.IfcUseTypeNameForIfcType.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_UseVisibleRevitNameAsEntityName(), viewModel.IfcUseRevitNameAsIfcEntityName.ToString());
            exportOptions.AddOption(PropertyKeys.IfcOption_StoreIFCGUID(), viewModel.IfcStoreGuid.ToString());

            return exportOptions;
        }

        // Extension to export the document to dwg...
        public static void ExportDwg(MainViewModel viewModel, Document document, string baseName, ElementId phaseId)
        {
            // The document is passed to SelectViewsForExport together with the phase, which is
            // used if a temporary export view has to be created.
            WriteLog(null, PropertyKeys.ExportingDwg(), 0);

            List<View> views = SelectViewsForExport(viewModel, document, phaseId, FileExtension.DWG);

            // With no views and the abort setting on, the method only logs; it builds no options
            // and makes no export.
            if (!views.Any() && viewModel.DwgAbortIfViewNotFound)
            {
                WriteLog(null, PropertyKeys.NoViewForDwg(), 0);
            }
            else
            {
                DWGExportOptions exportOptions = CreateDwgOptions(viewModel);

                var windowScope = new ThreadWindowScope(IntPtr.Zero, CloseModalWindows);

                foreach (View view in views)
                {
                    // Views that cannot be printed are skipped with a log line.
                    if (!view.CanBePrinted)
                    {
                        WriteLog(null, PropertyKeys.ViewPrefix() + view.Name + PropertyKeys.CannotBePrinted(), 0);
                        continue;
                    }

                    string filePath = BuildExportFilePath(viewModel, baseName, view.Name, FileExtension.DWG);

                    string fileName = Path.GetFileNameWithoutExtension(filePath);
                    string folder = Path.GetDirectoryName(filePath);

                    // An existing file is skipped when overwriting is off, and the loop moves on
                    // to the next view.
                    if (!viewModel.OverwriteDwgFile && File.Exists(filePath))
                    {
                        WriteLog(null, PropertyKeys.DwgFileExists(), 0);
                        continue;
                    }

                    // Each call exports a single view into its own file.
                    List<ElementId> viewIds = new List<ElementId>() { view.Id };

                    WriteLog(null, PropertyKeys.ExportingDwgOfView() + view.Name + PropertyKeys.Dot(), 0);

                    try
                    {
                        // A failed export is logged and stops the loop, so no further views are
                        // exported.
                        document.Export(folder, fileName, viewIds, exportOptions);
                    }
                    catch (Exception ex)
                    {
                        WriteLog(null, PropertyKeys.DwgExportFailed(), 0);
                        ex.LogException(false, null);
                        break;
                    }
                }

                windowScope.Unhook();
            }
        }

        // Create DWG Export Options from settings...
        private static DWGExportOptions CreateDwgOptions(MainViewModel viewModel)
        {
            // Each enumerated setting is read from its list at the selected combo-box index. The
            // layer mapping is the ToString form of the selected standard.
            DWGExportOptions exportOptions = new DWGExportOptions();

            exportOptions.Colors = viewModel.DwgColourMode[viewModel.DwgColourModeSelectedIndex];
            exportOptions.ExportOfSolids = viewModel.DwgSolidMode[viewModel.DwgSolidModeSelectedIndex];
            exportOptions.FileVersion = viewModel.DwgFileVersion[viewModel.DwgFileVersionSelectedIndex];
            exportOptions.LayerMapping = viewModel.DwgLayerStandards[viewModel.DwgLayerStandardsSelectedIndex].ToString();
            exportOptions.LineScaling = viewModel.DwgLineScaling[viewModel.DwgLineScalingSelectedIndex];
            exportOptions.PropOverrides = viewModel.DwgPropOverrideMode[viewModel.DwgPropOverrideModeSelectedIndex];
            exportOptions.TargetUnit = viewModel.DwgTargetUnit[viewModel.DwgTargetUnitSelectedIndex];

            // Value attributes...
            exportOptions.ExportingAreas = viewModel.DwgExportAreas;
            exportOptions.HideReferencePlane = viewModel.DwgHideReferencePlane;
            exportOptions.HideScopeBox = viewModel.DwgHideScopeBox;
            exportOptions.SharedCoords = viewModel.DwgUseSharedCoordinates;

            return exportOptions;
        }

        // View search functions...
        private static View FindViewByName(Document document, string viewName, bool caseSensitive)
        {
            // Returns the first view, in collector order, whose name equals viewName, or null when
            // none matches.
            View result = null;

            FilteredElementCollector collector = new FilteredElementCollector(document).OfClass(typeof(View));
            StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            foreach (View view in collector.Cast<View>())
            {
                // Views that cannot be printed, templates, and views without a detail level are
                // never returned, even when their names match.
                if (!view.CanBePrinted || view.IsTemplate || !view.HasDetailLevel()) continue;
                else if (view.Name.Equals(viewName, comparison))
                {
                    result = view;
                    break;
                }
            }

            collector.Dispose();

            return result;
        }

        /// <summary>
        /// Returns every view whose name contains searchText, in collector order, using an ordinal
        /// comparison that ignores case unless caseSensitive is set.
        /// </summary>
        private static List<View> FindViewsContaining(Document document, string searchText, bool caseSensitive)
        {
            List<View> results = new List<View>();
            FilteredElementCollector collector = new FilteredElementCollector(document).OfClass(typeof(View));
            StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            foreach (View view in collector.Cast<View>())
            {
                if (view.Name.Contains(searchText, comparison))
                {
                    results.Add(view);
                }
            }

            collector.Dispose();

            return results;
        }

        #endregion

        #region # App-specific methods #

        // Combobox items

        // Extension to create a list of IFC purposes...
        public static ObservableCollection<IfcPurposeItem> GetIfcPurposeItems()
        {
            // Builds a new collection on each call, holding five fixed purposes in this order.
            IfcPurposeItem first = new IfcPurposeItem() { Name = PropertyKeys.Ifc_OfficeName(), Purpose = PropertyKeys.Ifc_OfficePurpose() };
            IfcPurposeItem second = new IfcPurposeItem() { Name = PropertyKeys.Ifc_SiteName(), Purpose = PropertyKeys.Ifc_SitePurpose() };
            IfcPurposeItem third = new IfcPurposeItem() { Name = PropertyKeys.Ifc_HomeName(), Purpose = PropertyKeys.Ifc_HomePurpose() };
            IfcPurposeItem fourth = new IfcPurposeItem() { Name = PropertyKeys.Ifc_DistributionPointName(), Purpose = PropertyKeys.Ifc_DistributionPointPurpose() };
            IfcPurposeItem fifth = new IfcPurposeItem() { Name = PropertyKeys.Ifc_UserDefinedName(), Purpose = PropertyKeys.Ifc_UserDefinedPurpose() };

            return new ObservableCollection<IfcPurposeItem>() { first, second, third, fourth, fifth };
        }

        // Extension to get a list of view types...
        public static ObservableCollection<ViewTypeItem> GetViewTypeItems()
        {
            ObservableCollection<ViewTypeItem> items = new ObservableCollection<ViewTypeItem>();

            // View types appear in enum order, minus ExcludedViewTypes. The 3D type name gets its
            // own label, and every other name goes through ToWords.
            foreach (ViewType viewType in Enum.GetValues(typeof(ViewType)).Cast<ViewType>())
            {
                if (ExcludedViewTypes.Contains(viewType)) continue;

                string name = viewType.ToString();

                if (name == PropertyKeys.ThreeDViewTypeName()) name = PropertyKeys.ThreeDViewTypeLabel();
                else
                {
                    name = PluginUtilities.ToWords(name, false);
                }

                ViewTypeItem item = new ViewTypeItem() { Name = name, Type = viewType };
                items.Add(item);
            }

            return items;
        }

        #endregion

        #region # Hook stuff #

        // Closes known modal dialogs, or the matching child dialogs, that would block the batch run...
        public static void CloseModalWindows(IntPtr hwnd)
        {
            // Window titles are read into 256-character buffers and lowercased before being
            // compared with the keys. The parent's title is read too, so a child of the
            // transmitted-file dialog is also sent the close message.
            StringBuilder titleBuilder = new StringBuilder(256);
            NativeMethods.GetWindowText(hwnd, titleBuilder, titleBuilder.Capacity);
            string title = titleBuilder.ToString().ToLower();

            IntPtr parentHwnd = NativeMethods.GetParent(hwnd);
            StringBuilder parentTitleBuilder = new StringBuilder(256);
            NativeMethods.GetWindowText(parentHwnd, parentTitleBuilder, parentTitleBuilder.Capacity);
            string parentTitle = parentTitleBuilder.ToString().ToLower();

            if (title == PropertyKeys.TransmittedFileDialogTitle() || parentTitle == PropertyKeys.TransmittedFileDialogTitle())
            {
                WriteLog(null, PropertyKeys.ClosedTransmittedFileDialog(), 0);
                NativeMethods.SendMessage(hwnd, NativeMethods.WmClose, 0, 0);
            }

            // Dialogs other than the transmitted-file dialog are not closed directly. Their child
            // controls go to CloseChildDialogs, which presses matching buttons. The checks do not
            // exclude one another.
            if (title == PropertyKeys.UnresolvedReferencesDialogTitle())
            {
                NativeMethods.EnumChildWindows(hwnd, new NativeMethods.ChildEnumProc(CloseChildDialogs), 0);
            }

            if (title == PropertyKeys.WarningDialogTitle() || title == PropertyKeys.IgnorableWarningDialogTitle() || title == PropertyKeys.ErrorDialogTitle())
            {
                NativeMethods.EnumChildWindows(hwnd, new NativeMethods.ChildEnumProc(CloseChildDialogs), 0);
            }

            // The save-file dialog is handled only while ShouldCloseSaveDialogs is true.
            if (ShouldCloseSaveDialogs && title == PropertyKeys.SaveFileDialogTitle())
            {
                NativeMethods.EnumChildWindows(hwnd, new NativeMethods.ChildEnumProc(CloseChildDialogs), 0);
            }
        }

        // Clicks the child controls whose text matches a known button...
        public static bool CloseChildDialogs(IntPtr hwnd, ref IntPtr lParam)
        {
            // Each child control's text is lowercased and compared with the button keys. Every
            // match receives two messages, sent one after the other.
            StringBuilder textBuilder = new StringBuilder(256);
            NativeMethods.GetWindowText(hwnd, textBuilder, textBuilder.Capacity);
            string text = textBuilder.ToString().ToLower();

            if (text == PropertyKeys.OkButton() || text == PropertyKeys.CloseButton() || text == PropertyKeys.IgnoreAndContinueButton() || text == PropertyKeys.NoButton() || text == PropertyKeys.DeleteElementsButton())
            {
                NativeMethods.SendMessage(hwnd, 513, 0, 0);
                NativeMethods.SendMessage(hwnd, 514, 0, 0);
            }

            // Returning true keeps the enumeration going, so every child control of the dialog is
            // checked.
            return true;
        }

        #endregion

        #region # Misc. methods #

        /// <summary>
        /// Forwards the level, source and message to the log writer from BatchUtilities. The
        /// default level is 1, while the calls in this class pass 0 and a null source.
        /// </summary>
        public static void WriteLog(string source, string message, int level = 1)
        {
            LogWriter logWriter = BatchUtilities.GetLogWriter();
            logWriter.UpdateMessage(level, source, message);
        }

        // Opens a model with the transmitted-model options and synchronises it with central...
        public static void OpenAndSyncModel(ModelPath modelPath)
        {
            // transmittedOpenOptions must already exist, so InitializeOptions has to run before
            // this method.
            var windowScope = new ThreadWindowScope(IntPtr.Zero, CloseModalWindows);
            Document document = null;

            try
            {
                document = RvBatchTransmit.App.Session.Application.OpenDocumentFile(modelPath, transmittedOpenOptions);
            }
            catch (Exception)
            {
                // An open failure is only appended to the log file. The scope is unhooked on this
                // path and also after a successful open.
                AppendLog(PropertyKeys.CouldNotOpenToSynchronize());
                windowScope.Unhook();
                return;
            }

            windowScope.Unhook();

            // Synchronisation runs only for a workshared model that has a central model path or a
            // non-empty central GUID.
            if (document.IsWorkshared)
            {
                if (document.GetWorksharingCentralModelPath() != null || document.WorksharingCentralGUID != Guid.Empty) document.SynchronizeWithCentral(transactOptions, syncOptions);
            }

            // The model is closed without saving whether or not it was synchronised.
            document.Close(false);
        }

        // Creates the log file in the first configured output folder...
        public static bool InitializeLogFile(MainViewModel viewModel)
        {
            // The log folder is the first non-blank folder among RVT, NWC and IFC, in that order;
            // the DWG folder is not checked. Returns false when all three are blank.
            string folder = null;

            if (!string.IsNullOrWhiteSpace(viewModel.RvtFolder))
            {
                folder = viewModel.RvtFolder;
            }
            else if (!string.IsNullOrWhiteSpace(viewModel.NwcFolder))
            {
                folder = viewModel.NwcFolder;
            }
            else if (!string.IsNullOrWhiteSpace(viewModel.IfcFolder))
            {
                folder = viewModel.IfcFolder;
            }

            if (folder == null) return false;

            string timestamp = DateTime.Now.ToString(PropertyKeys.TimestampFormat());

            // LogFile is assigned before the write is attempted, so it keeps this path even if
            // writing fails.
            LogFile = Path.Combine(folder, $"{PropertyKeys.LogFilePrefix()}{timestamp}{PropertyKeys.LogFileExtension()}");

            try
            {
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                // Creates or overwrites the file, starting it with a timestamped header. Any
                // failure makes the method return false.
                File.WriteAllText(LogFile, PluginUtilities.LogTimestamp() + PropertyKeys.LogHeader());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Extension to handle synchronisation, saving, or relinquishing, on task completion...
        public static void SaveOpenDocument(Document document, MainViewModel viewModel)
        {
            // Nothing happens unless the close method is SaveChanges.
            if (!(viewModel.RvtCloseMethod == RvtCloseMethod.SaveChanges)) return;

            // A workshared model opened as a local copy is synchronised with compaction, using
            // fresh options that also relinquish everything.
            if (document.IsWorkshared && viewModel.RvtOpenMethod == RvtOpenMethod.Local)
            {
                WriteLog(null, PropertyKeys.SynchronizingWithCentral(), 0);

                SynchronizeWithCentralOptions options = new SynchronizeWithCentralOptions();
                options.Compact = true;
                options.SetRelinquishOptions(relinquishOptions);
                document.SynchronizeWithCentral(transactOptions, options);
            }
            else
            {
                // Cloud models are saved to the cloud. Local files are saved only when they are
                // not read-only; otherwise a warning goes to both logs.
                if (document.IsModelInCloud)
                {
                    document.SaveCloudModel();
                }
                else
                {
                    FileInfo fileInfo = new FileInfo(document.PathName);

                    if (fileInfo.IsReadOnly)
                    {
                        string log = PropertyKeys.ModelReadOnly();
                        WriteLog(null, log, 0);
                        AppendLog(log);
                    }
                    else
                    {
                        WriteLog(null, PropertyKeys.SavingModel(), 0);
                        document.Save();
                    }
                }
            }
        }

        // Checks out the given elements when the document is workshared...
        public static List<ElementId> CheckoutElementsIfWorkshared(Document document, List<ElementId> elementIds)
        {
            // For a document that is not workshared, the same list is returned unchanged.
            if (!document.IsWorkshared) return elementIds;

            try
            {
                // Only the ids that were actually checked out are returned. If checkout throws,
                // the input list is returned as it was.
                return WorksharingUtils.CheckoutElements(document, elementIds).ToList();
            }
            catch (Exception)
            {
                return elementIds;
            }
        }

        // Extension to return the elements that could be checked out...
        public static List<Element> CheckoutElementList(Document document, ICollection<Element> elements)
        {
            if (!document.IsWorkshared)
            {
                return elements.ToList();
            }

            // The checked-out ids are mapped back to elements through GetElement.
            List<ElementId> elementIds = elements.Select(element => element.Id).ToList();
            List<ElementId> checkedOutIds = CheckoutElementsIfWorkshared(document, elementIds);

            return checkedOutIds.Select(id => document.GetElement(id)).ToList();
        }

        // Extension to close the document safely...
        public static bool CloseDocumentSafely(this Document document)
        {
            try
            {
                // A null or no longer valid document is reported as not closed.
                if (document == null || !document.IsValidObject) return false;

                string activePath = RvBatchTransmit.App.Session.UiApplication?.ActiveUIDocument?.Document?.PathName;

                // A document that is not the active one is closed directly without saving.
                // Matching is by PathName against the active document.
                if (document.PathName != activePath)
                {
                    return document.Close(false);
                }

                // Document is active - another document must be activated before it can be closed.
                string tempPath = GetTempDocumentPath();

                // The placeholder project is created once: a new imperial project saved with one
                // backup and closed. Later calls reuse the file.
                if (!File.Exists(tempPath))
                {
                    using (Document newDocument = RvBatchTransmit.App.Session.Application.NewProjectDocument(UnitSystem.Imperial))
                    {
                        newDocument.SaveAs(tempPath, new SaveAsOptions { MaximumBackups = 1 });
                        if (newDocument.IsValidObject) newDocument.Close(false);
                    }
                }

                // Open the temp file and activate it so the host application does not close.
                RvBatchTransmit.App.Session.UiApplication.OpenAndActivateDocument(tempPath);

                // After the placeholder is opened and activated, the target may no longer be
                // valid; in that case false is returned without trying to close it.
                if (!document.IsValidObject) return false;

                return document.Close(false);
            }
            catch (Exception ex)
            {
                // Any exception is logged through LogException with the CloseDocumentSafelyStep
                // key, and false is returned.
                ex.LogException(true, PropertyKeys.CloseDocumentSafelyStep());
                return false;
            }
        }

        // Extension to setup temp path name...
        private static string GetTempDocumentPath()
        {
            // The path sits in the system temp folder. It is prefixed with the MajorRv value, so
            // each value gets its own placeholder file.
            return Path.Combine(Path.GetTempPath(), $"{RvBatchTransmit.App.Session.MajorRv}{PropertyKeys.TempNameSeparator()}{tempDocumentName}");
        }

        // Extension to test each required task for a valid output folder...
        public static bool ValidateRequiredFolders(this MainViewModel viewModel)
        {
            // True means a problem was reported. Only required tasks are checked, in the order
            // RVT, NWC, IFC, DWG, and the first failure ends the checks, so at most one warning is
            // shown.
            if ((viewModel.RvtRequired && viewModel.RvtFolder.ValidateFolder(PropertyKeys.RvtTaskName())) ||
                (viewModel.NwcRequired && viewModel.NwcFolder.ValidateFolder(PropertyKeys.NwcTaskName())) ||
                (viewModel.IfcRequired && viewModel.IfcFolder.ValidateFolder(PropertyKeys.IfcTaskName())) ||
                (viewModel.DwgRequired && viewModel.DwgFolder.ValidateFolder(PropertyKeys.DwgTaskName())))
            {
                return true;
            }
            else return false;
        }

        // Generic extension to do the entire folder checks for each task...
        public static bool ValidateFolder(this string folder, string taskName)
        {
            // Returns true after showing a warning, either for a blank folder or for one that
            // cannot be written to; returns false when the folder passes both checks.
            if (string.IsNullOrWhiteSpace(folder))
            {
                string message = PropertyKeys.ChooseOutputFolderFor() + taskName + PropertyKeys.Dot();
                MessageBox.Show(message, PropertyKeys.MessageTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            else if (!folder.IsFolderWritable())
            {
                string message = PropertyKeys.OutputFolderFor() + taskName + PropertyKeys.CannotBeWrittenTo();
                MessageBox.Show(message, PropertyKeys.MessageTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            else return false;
        }

        // Extension to test whether a folder can be written to...
        public static bool IsFolderWritable(this string folder)
        {
            try
            {
                // Creates a file with a random name and a one-byte buffer. DeleteOnClose removes
                // it when the stream is disposed, and any failure, such as a missing folder,
                // counts as not writable.
                using (FileStream stream = File.Create(Path.Combine(folder, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
