using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using RvBatchTransmit.DataModels;
using RvBatchTransmit.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.TextRecords
{
    internal class BatchTransmitService
    {
        /// <summary>
        /// Written to the monitor and the log before each model and around the closing summary.
        /// </summary>
        public static string SummaryMessage = @"$Temp_$";
        public static void RunTransmit()
        {
            //　出力モデルの初期化
            TransmitWorkflow.ViewIdByPath.Clear();

            // Only ticked cloud models are processed; their count sizes the progress window.
            var fileData = RvBatchTransmit.App.Data.FileModel.CloudModels.Where(x => x.IsChecked).ToList();
            int itemsCount = fileData.Count;

            //　出力先の初期化チェック
            var mVM = RvBatchTransmit.App.Data.MainModel;
            // Returns false when the log file cannot be set up; the run then stops before any
            // model is opened.
            bool isExportPathChecked = TransmitWorkflow.InitializeLogFile(mVM);
            if (isExportPathChecked == false)
            {
                //　出力先初期化警告
                TaskDialog.Show(@$"Export Path Checker", "Cannot find export path. Initiaize export settings!");
                return;
            }

            //　出力先の選択
            var eitherFolderPathList = new List<string> { mVM.RvtFolder, mVM.NwcFolder, mVM.IfcFolder, mVM.DwgFolder };
            // The first configured output folder that exists; null when none does.
            string folderPath = eitherFolderPathList.Where(path => path != null && Directory.Exists(path)).FirstOrDefault();

            //　Monitor

            var monitor = BatchUtilities.GetLogWriter();
            monitor.RegisterProcessingWindow(RvBatchTransmit.App.Session, @"Processing...", itemsCount, null, folderPath, TransmitWorkflow.LogFile);
            RvBatchTransmit.App.Session.ProgressStatus = TransmitState.Processing;

            //　モデルの一括出力
            var unopenedModels = new List<FileItem>();
            // First pass: models whose file info cannot be read are collected in unopenedModels
            // instead of being reported as failed.
            ProcessFiles(fileData, unopenedModels);

            //　失敗ファイルの再出力
            if (unopenedModels.Count > 0 && !monitor.CheckIfCancelled())
            {
                // The retry pass gets no list, so a model that fails again is reported as not
                // exportable and there is never a third pass.
                ProcessFiles(unopenedModels);
            }

            //　一時保存ファイルの削除
            DeleteTempFiles(fileData);

            //　Monitor

            monitor.UnRegisterWindow();
            // Reached only after both passes and the temp file cleanup, whether or not the user
            // cancelled.
            RvBatchTransmit.App.Session.ProgressStatus = TransmitState.Normal;
        }

        public static void ProcessFiles(List<FileItem> fileData, List<FileItem> failedModels = null)
        {
            var mainVM = RvBatchTransmit.App.Data.MainModel;
            // The failures processor is registered only when either option is on; the flags it
            // reads are reset at the end of this method.
            if (mainVM.DismissWarnings || mainVM.DismissErrors)
            {
                Autodesk.Revit.ApplicationServices.Application.RegisterFailuresProcessor(new FailuresProcessor());
                TransmitWorkflow.DismissWarnings = mainVM.DismissWarnings;
                TransmitWorkflow.DismissErrors = mainVM.DismissErrors;
            }

            var monitor = BatchUtilities.GetLogWriter();
            var siteFileItem = RvBatchTransmit.App.Data.FileModel.SelectedSiteFile;
            string monitorStatus;

            if (siteFileItem != null)
            {
                // A site file that is not among the models of this pass is dropped with a message
                // and processed like no site file at all.
                var entity = fileData.FirstOrDefault(f => f.ModelGuid == siteFileItem.ModelGuid);
                if (entity == null)
                {
                    siteFileItem = null;
                    monitorStatus = @"This file was not selected";
                    monitor.UpdateMessage(0, null, monitorStatus);
                    TransmitWorkflow.AppendLog(monitorStatus, null);
                }
                else
                {
                    var index = fileData.IndexOf(entity);
                    if (index != -1)
                    {
                        // The site file is taken out here and put back at the front after sorting,
                        // so it is never processed twice.
                        fileData = fileData.Where(f => f != entity).ToList();

                        // Clearing the stored points makes HasBasePointChanged record the site
                        // file's points as the reference for the models after it.
                        TransmitWorkflow.ProjectBasePoint = null;
                        TransmitWorkflow.SurveyPoint = null;
                    }
                }
            }

            // Smallest files first; e.g. sizes 30, 10, 20 give the order 10, 20, 30, with the site
            // file ahead of them all.
            fileData = fileData.OrderBy(f => f.Size).ToList();

            //　特定のハンドル（Site.rvt）だけは最優先処理
            if (siteFileItem != null) fileData.Insert(0, siteFileItem);

            for (int i = 0; i < fileData.Count; i++)
            {
                // Reset for every model so counts do not carry over from the previous one.
                TransmitWorkflow.ProcessCounter = 0;
                if (monitor.CheckIfCancelled())
                {
                    monitor.CloseWindow();
                    break;
                }

                var model = fileData[i];
                string localFile = model.LocalPath;
                string modelName = model.Name;

                BasicFileInfo info = null;
                ModelPath path = null;
                Document doc = null;

                // Cancelling from the progress window stops before the next model opens; models
                // already exported stay exported.
                if (monitor.UpdateMessage(0, $@"Opening {modelName} file...", SummaryMessage) == PromptResult.Cancelled)
                {
                    monitor.CloseWindow();
                    break;
                }

                TransmitWorkflow.AppendLog(SummaryMessage, null);
                TransmitWorkflow.AppendLog($@"▶　{modelName} is started.", null);

                //　Export Main

                try
                {
                    //　モデルのオープン

                    try
                    {
                        //　BasicFileInfo is the arbitrater
                        info = BasicFileInfo.Extract(localFile);
                    }
                    catch (Exception)
                    {
                        // First pass: queue the model for the retry pass. Retry pass: report it as
                        // not exportable.
                        if (failedModels != null)
                        {
                            failedModels.Add(model);
                            monitor.UpdateMessage(-1, null, @"Exportation is suspended");
                            continue;
                        }

                        monitor.UpdateMessage(1, null, @"This file cannot be exported");
                        continue;
                    }

                    // Files saved in another Revit version are skipped rather than upgraded.
                    if (info == null || !info.IsSavedInCurrentVersion)
                    {
                        monitor.UpdateMessage(1, null, @"This file cannot be exported");
                        continue;
                    }

                    // A malformed GUID string throws here and is caught by the general handler
                    // below, so only this model fails.
                    var modelGuid = new Guid(model.ModelGuid);
                    var projectGuid = new Guid(model.ProjectGuid);

                    var serverList = new List<string>
                        { ModelPathUtils.CloudRegionUS, ModelPathUtils.CloudRegionEMEA };

                    // The US region is tried first and the first conversion that does not throw is
                    // used; if both throw, path stays null.
                    foreach (string serverId in serverList)
                    {
                        try
                        {
                            path = ModelPathUtils.ConvertCloudGUIDsToCloudPath(
                                serverId, projectGuid, modelGuid);
                            break;
                        }
                        catch (Exception ex)
                        {
                            monitor.UpdateMessage(1, null, ex.Message);
                            TransmitWorkflow.AppendLog(ex.Message, null);
                        }
                    }

                    doc = TransmitWorkflow.OpenCloudDocument(path, model, mainVM);
                    if (doc == null)
                    {
                        monitor.UpdateMessage(1, null, @"This file could not opened");
                        continue;
                    }

                    //　Phase

                    ElementId phaseId = null;
                    // The phase name is matched without regard to case or surrounding spaces; the
                    // first match wins.
                    if (mainVM.RvtPhaseName != null)
                    {
                        var phaseName = mainVM.RvtPhaseName.Trim().ToLower();
                        foreach (Phase phase in doc.Phases)
                        {
                            if (phase.Name.Trim().ToLower() == phaseName)
                            {
                                phaseId = phase.Id;
                                break;
                            }
                        }
                    }

                    if (phaseId == null)
                    {
                        // With no configured or matching phase, the last entry of doc.Phases is
                        // used; an empty name never matches.
                        phaseId = doc.Phases[doc.Phases.Size - 1].Id;
                    }

                    // Cleanup runs before the save and before the other exports, so the NWC, IFC
                    // and DWG outputs also see the cleaned model.
                    if (mainVM.RvtRequired)
                    {
                        TransmitWorkflow.ProcessDocumentCleanup(mainVM, doc, siteFileItem, phaseId);
                        TransmitWorkflow.SaveOpenDocument(doc, mainVM);
                        TransmitWorkflow.SaveDocumentCopy(mainVM, info, doc, modelName, true);
                    }
                    if (mainVM.NwcRequired) TransmitWorkflow.ExportNavisworks(mainVM, doc, modelName, phaseId);
                    if (mainVM.IfcRequired) TransmitWorkflow.ExportIfc(mainVM, doc, modelName, phaseId);
                    if (mainVM.DwgRequired) TransmitWorkflow.ExportDwg(mainVM, doc, modelName, phaseId);
                }
                catch (InternalException iex)
                {
                    // A Revit internal error is logged and the loop moves on to the next model.
                    string errMsg = $@"{modelName} is failed to be processed!";
                    monitor.UpdateMessage(1, null, errMsg);
                    TransmitWorkflow.AppendLog(errMsg, null);
                    TransmitWorkflow.AppendLog(iex.ToString(), null);

                    iex.LogExceptionInBackground(false, @"Process has been failed in information in fileData.");
                }
                catch (Exception ex)
                {
                    string errMsg = $@"Unexpected error has been occured in {modelName}!";
                    monitor.UpdateMessage(1, null, errMsg);
                    TransmitWorkflow.AppendLog(errMsg, null);
                    TransmitWorkflow.AppendLog(ex.ToString(), null);

                    ex.LogExceptionInBackground(false, @"Process has been failed in information in fileData.");
                }

                //　Export Sub

                finally
                {
                    // Closing runs in finally so a failed export still closes the document; a
                    // close error is logged and does not stop the loop.
                    try
                    {
                        if (doc != null)
                        {
                            monitor.UpdateMessage(0, null, "Closing file...");
                            TransmitWorkflow.CloseDocumentSafely(doc);
                            monitor.UpdateMessage(1, null, "File closed");
                        }
                    }
                    catch (Exception ex)
                    {
                        TransmitWorkflow.AppendLog($@"Closing process for {modelName} has been failed!", null);
                        TransmitWorkflow.AppendLog(ex.ToString(), null);
                        ex.LogExceptionInBackground(false, @"Closing process has been failed in information in fileData.");
                    }

                    // Also reached by every continue inside the try, so the file info and path are
                    // released on skip paths too.
                    if (info != null) info.Dispose();
                    if (path != null) path.Dispose();
                    if (doc != null) doc.Dispose();
                }
            }

            // The completion dialog appears only when nothing is queued for retry and the run was
            // not cancelled; with a retry pending, the retry pass shows it.
            if ((failedModels == null || failedModels.Count == 0) && !monitor.CheckIfCancelled())
            {
                monitor.UpdateMessage(0, @"$Temp_$", SummaryMessage);
                monitor.UpdateMessage(0, @"$Temp_$", "All Models have been processed");
                monitor.UpdateMessage(0, @"$Temp_$", SummaryMessage);

                TransmitWorkflow.AppendLog(SummaryMessage, null);
                TransmitWorkflow.AppendLog("All Models have been processed", null);

                TaskDialog.Show(@$"Export Result", "All Models have been processed.");
            }

            // Reset so a later run without these options does not inherit them.
            TransmitWorkflow.DismissWarnings = false;
            TransmitWorkflow.DismissErrors = false;
        }

        static void DeleteTempFiles(List<FileItem> fileData)
        {
            foreach (var file in fileData)
            {
                // Models without a temp copy are skipped; errors are swallowed per file so one
                // locked file does not stop the rest.
                if (file.TempPath == null) continue;
                try
                {
                    if (File.Exists(file.TempPath))
                    {
                        File.Delete(file.TempPath);
                    }

                    string tempFolder = Path.GetDirectoryName(file.TempPath);
                    // E.g. TempPath C:\t\A.rvt with Name A gives the folder C:\t\A[dwg].
                    string dwgFolder = Path.Combine(tempFolder, file.Name + "[dwg]");
                    if (Directory.Exists(dwgFolder))
                    {
                        Directory.Delete(dwgFolder, true);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
