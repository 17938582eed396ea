/*
 * Runs a batch over the file list: each model is checked with BasicFileInfo, opened through
 * TransmitWorkflow, optionally cleaned and saved, exported to Navisworks, IFC and DWG as the main
 * view model asks, closed, then marked as transmitted. RunBatch prepares the log file and
 * processing window. It calls TransmitFiles once with a list that collects files whose info could
 * not be extracted, then again on that list without one, so each such file gets one more try. Both
 * passes share static state in TransmitWorkflow, such as the dismiss flags, site points and
 * process counter.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RvBatchTransmit.DataModels;
using RvBatchTransmit.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Resources = RvBatchTransmit.Resources;

namespace App.TextRecords
{
    /// <summary>
    ///     Service for processing files with batch operations
    /// </summary>
    internal class BatchTransmitter
    {
        #region Public Methods

        /// <summary>
        ///     Processes all files of the file list, then retries the ones that failed to open.
        /// </summary>
        public static void RunBatch()
        {
            // ViewIdByPath is cleared at the start of each batch, so entries left from an earlier
            // run are not reused.
            TransmitWorkflow.ViewIdByPath.Clear();

            // Get the list of files to be processed
            List<FileItem> filesToProcess = RvBatchTransmit.App.Data.FileModel.FileCollection.ToList();
            // The count covers the first pass only and becomes the total shown by the processing
            // window.
            int totalFiles = filesToProcess.Count;
            MainViewModel mainViewModel = RvBatchTransmit.App.Data.MainModel;

            // Checks for export folder validity
            bool exportValid = TransmitWorkflow.InitializeLogFile(mainViewModel);
            // When InitializeLogFile reports failure, an error dialog is shown and the batch
            // returns before any window is registered or the progress status changes.
            if (!exportValid)
            {
                TaskDialog.Show(Resources.Strings.AppWindow_Title_Error, Resources.Strings.Processing_InvalidDestination);
                return;
            }
            
            var folders = new List<string> { mainViewModel.RvtFolder, mainViewModel.NwcFolder, mainViewModel.IfcFolder, mainViewModel.DwgFolder };
            // The window gets the first existing folder in the order RVT, NWC, IFC, DWG; for
            // example, with no RVT folder set and an existing NWC folder, the NWC folder is used,
            // and if none exists folderPath is null.
            string folderPath = folders.Where(x => x != null && Directory.Exists(x)).FirstOrDefault();

            LogWriter logWriter = BatchUtilities.GetLogWriter();
            // The window is registered before either pass and unregistered only after the retry,
            // so both passes report into it.
            logWriter.RegisterProcessingWindow(RvBatchTransmit.App.Session, Resources.Strings.Processing_Title, totalFiles, null, folderPath, TransmitWorkflow.LogFile);

            RvBatchTransmit.App.Session.ProgressStatus = TransmitState.Processing; //Enable the progress bar on main UI

            // Let's keep track of the default transmit files as well as the ones that have to be moved to the Fail folder.
            // We'll remove the latter from the default transmit files for better performance, instead of the other way around.
            var failedItems = new List<FileItem>();

            // Process top-level files
            TransmitFiles(filesToProcess, failedItems);
            // The retry runs only when files failed extraction and the user has not cancelled; it
            // passes no failure list, so files that fail again are reported as errors instead of
            // being queued a third time.
            if (failedItems.Count > 0 && !logWriter.CheckIfCancelled())
            {
                // Re-process the failed ones
                TransmitFiles(failedItems);
            }
            logWriter.UnRegisterWindow();

            RvBatchTransmit.App.Session.ProgressStatus = TransmitState.Normal; // Disable the progress bar on main UI
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Processes the given files in one pass. With failedItems supplied, files whose info
        /// extraction throws are added to it and skipped; with it null, they are reported as
        /// extraction errors, and the completion messages are shown at the end unless the run was
        /// cancelled.
        /// </summary>
        public static void TransmitFiles(List<FileItem> filesToProcess, List<FileItem>? failedItems = null)
        {
            MainViewModel mainViewModel = RvBatchTransmit.App.Data.MainModel;
            // A FailuresProcessor is registered only when either dismiss option is on; the static
            // flags tell the workflow which kinds to dismiss.
            if (mainViewModel.DismissWarnings || mainViewModel.DismissErrors)
            {
                Autodesk.Revit.ApplicationServices.Application.RegisterFailuresProcessor(new FailuresProcessor());
                TransmitWorkflow.DismissWarnings = mainViewModel.DismissWarnings;
                TransmitWorkflow.DismissErrors = mainViewModel.DismissErrors;
            }

            LogWriter logWriter = BatchUtilities.GetLogWriter();

            var overrideSite = RvBatchTransmit.App.Data.FileModel.SelectedSiteFile;
            if (overrideSite != null)
            {
                // The site file is matched by LocalPath, not by reference, so a different FileItem
                // for the same path still counts.
                FileItem? shouldExist = filesToProcess.Where(x => x.LocalPath == overrideSite.LocalPath).FirstOrDefault();
                if (shouldExist == null) // Check for an empty model for the override site file
                {
                    // With overrideSite cleared, the site is neither reinserted at the front nor
                    // passed to cleanup, and the remaining files are processed without it.
                    overrideSite = null;
                    string siteMessage = $"Selected master site file has been filtered or rejected from batch. " +
                        $"Export operation has stopped.";
                    logWriter.UpdateMessage(0, null, siteMessage);
                    TransmitWorkflow.AppendLog(siteMessage, null);
                }
                else
                {
                    var index = filesToProcess.IndexOf(shouldExist);
                    if (index != -1)
                    {
                        // The entry is taken out so the size sort cannot move it, then reinserted
                        // at index zero; RemoveAt changes the list the caller passed in, because
                        // the sorted copy is made afterwards. The base point and survey point are
                        // cleared before the site file is processed.
                        filesToProcess.RemoveAt(index);
                        TransmitWorkflow.ProjectBasePoint = null;
                        TransmitWorkflow.SurveyPoint = null;
                    }
                }
            }

            // Sort files by size (by smallest to largest to complete batch faster)
            filesToProcess = filesToProcess.OrderBy(x => x.Size).ToList();

            // Insert the selected user site to the first slot for exporting onto later
            if (overrideSite != null)
                filesToProcess.Insert(0, overrideSite);

            // Now process all the files
            for (int i = 0; i < filesToProcess.Count; i++)
            {
                // ProcessCounter is reset for each file, so the workflow's count starts from zero
                // per model.
                TransmitWorkflow.ProcessCounter = 0;
                FileItem file = filesToProcess[i];
                string filepath = file.LocalPath;
                string filename = Path.GetFileNameWithoutExtension(filepath);

                // Cancellation is checked both through CheckIfCancelled and through the result of
                // the begin message; either one closes the window and leaves the loop, skipping
                // the remaining files.
                if (logWriter.CheckIfCancelled())
                {
                    logWriter.CloseWindow();
                    break;
                }
                else
                {
                    if (logWriter.UpdateMessage(0, Resources.Strings.Running_Operation_Begin + filename + Resources.Strings.Running_Operation_Begin_Grey, separatorLine) == PromptResult.Cancelled)
                    {
                        logWriter.CloseWindow();
                        break;
                    }
                }

                TransmitWorkflow.AppendLog(separatorLine, null);
                TransmitWorkflow.AppendLog(Resources.Strings.Running_Operation_Initialize + filename + Resources.Strings.Running_Operation_Begin_Grey, null);

                // A missing file is reported and skipped without being queued for retry.
                if (!File.Exists(filepath))
                {
                    logWriter.UpdateMessage(1, null, Resources.Strings.The_Input_File_1 + filepath + Resources.Strings.The_Input_File_2);
                    continue;
                }

                // Determine file version and worksharing without locking the file
                BasicFileInfo fileInfo;
                try
                {
                    fileInfo = BasicFileInfo.Extract(filepath);
                }
                catch (Exception)
                {
                    // An extraction that throws is queued only in the first pass; in the retry
                    // pass it becomes a plain error.
                    if (failedItems != null)
                    {
                        failedItems.Add(file);
                        logWriter.UpdateMessage(-1, null, Resources.Strings.Second_Chance);
                        continue;
                    }
                    else
                    {
                        logWriter.UpdateMessage(1, null, Resources.Strings.Extract_Error);
                        continue;
                    }
                }
                // Files saved in another Revit version are rejected here, and the extracted info
                // is disposed first because the disposals at the end of the loop are not reached.
                if (fileInfo == null || !fileInfo.IsSavedInCurrentVersion)
                {
                    fileInfo?.Dispose();
                    logWriter.UpdateMessage(1, null, Resources.Strings.Extract_Error); // Not compatible
                    continue;
                }

                // Check if file is read-only
                FileInfo file_info = new FileInfo(filepath);
                // The read-only flag is passed to the open step and also decides whether
                // transmission data is written back afterwards.
                bool isWritable = !file_info.IsReadOnly;

                // Convert file to ModelPath
                ModelPath modelPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(filepath);

                // Open Revit file
                TransmissionData transData = null;
                // OpenDocumentForExport hands back the model's transmission data through
                // transData; a null document is reported and the file gets no cleanup or exports.
                Document doc = TransmitWorkflow.OpenDocumentForExport(mainViewModel, fileInfo, isWritable, modelPath, out transData);
                if (doc == null) logWriter.UpdateMessage(1, null, Resources.Strings.Operation_Open_Error);
                else
                {
                    // Determine phase id
                    ElementId phaseId = null;
                    if (mainViewModel.RvtPhaseName != null)
                    {
                        // Phase names are compared after trimming and lowering both sides, and the
                        // first match wins; a setting of " New Construction " matches a phase
                        // named "new construction". If the setting is null or nothing matches, the
                        // last phase in doc.Phases is used.
                        string phaseName = mainViewModel.RvtPhaseName.Trim().ToLower();
                        foreach (Phase phase in doc.Phases)
                        {
                            if (phase.Name.Trim().ToLower() == phaseName)
                            {
                                phaseId = phase.Id;
                                break;
                            }
                        }
                    }

                    // Fall back to the last phase of the model
                    if (phaseId == null) phaseId = doc.Phases[doc.Phases.Size - 1].Id;

                    // Clean up and save Revit file
                    if (mainViewModel.RvtRequired)
                    {
                        // Cleanup runs first so the saved document and its copy both hold the
                        // cleaned model; the exports below use the same open document.
                        TransmitWorkflow.ProcessDocumentCleanup(mainViewModel, doc, overrideSite, phaseId);
                        TransmitWorkflow.SaveOpenDocument(doc, mainViewModel);
                        TransmitWorkflow.SaveDocumentCopy(mainViewModel, fileInfo, doc, filename, false);
                    }

                    // Export Navisworks
                    if (mainViewModel.NwcRequired) TransmitWorkflow.ExportNavisworks(mainViewModel, doc, filename, phaseId);

                    // Export IFC
                    if (mainViewModel.IfcRequired) TransmitWorkflow.ExportIfc(mainViewModel, doc, filename, phaseId);

                    // Export DWG
                    if (mainViewModel.DwgRequired) TransmitWorkflow.ExportDwg(mainViewModel, doc, filename, phaseId);

                    // Close RVT file
                    TransmitWorkflow.CloseDocumentSafely(doc);
                    // The document is closed before transmission data is written to its model
                    // path.
                    logWriter.UpdateMessage(1, null, Resources.Strings.Post_Check);

                    // Mark the model as transmitted and synchronize it when it is workshared
                    if (isWritable && transData != null)
                    {
                        // Transmission data is written only for writable files that returned it;
                        // when writing throws, the message is logged and the worksharing sync
                        // below still runs.
                        transData.IsTransmitted = true;
                        try
                        {
                            TransmissionData.WriteTransmissionData(modelPath, transData);
                        }
                        catch (Exception)
                        {
                            string messageCloud = $"Model is not shared in the cloud. Skipping unload for CLCD update.";
                            logWriter.UpdateMessage(0, null, messageCloud); // Skip if error
                            TransmitWorkflow.AppendLog(messageCloud, null);
                        }

                        // Workshared models are reopened and synchronized unless worksets were
                        // disabled for the RVT output.
                        if (fileInfo.IsWorkshared && !mainViewModel.RvtDisableWorksets)
                        {
                            TransmitWorkflow.OpenAndSyncModel(modelPath);
                        }
                    }
                }

                // Each object is disposed once the file is done, including transData when the
                // document failed to open.
                if (transData != null) transData.Dispose();
                if (fileInfo != null) fileInfo.Dispose();
                if (modelPath != null) modelPath.Dispose();
                if (doc != null) doc.Dispose();
            }

            // In the first pass this block runs only when nothing was queued for retry, so with
            // failures the completion dialog comes from the retry pass instead.
            if ((failedItems == null || failedItems.Count == 0) && !logWriter.CheckIfCancelled())
            {
                logWriter.UpdateMessage(0, Resources.Strings.Done, separatorLine);
                logWriter.UpdateMessage(0, Resources.Strings.Done, Resources.Strings.Processing_Done);
                TransmitWorkflow.AppendLog(separatorLine, null);
                TransmitWorkflow.AppendLog(Resources.Strings.Processing_Done, null);
                TransmitWorkflow.AppendLog(separatorLine, null);
                TaskDialog.Show(Resources.Strings.Processing_Done_Title, Resources.Strings.Processing_Done);
            }

            // The dismiss flags are cleared after each pass; the retry pass sets them again from
            // the view model.
            TransmitWorkflow.DismissWarnings = false;
            TransmitWorkflow.DismissErrors = false;
        }

        /// <summary>
        /// Read from the resources once and shared by the window messages and the log file.
        /// </summary>
        private static string separatorLine = Resources.Strings.Processing_Separator;

        #endregion
    }
}
