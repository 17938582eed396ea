/*
 * Cleans up a Revit document before it is handed on, through static routines that each open their
 * own transaction or return element ids for a later delete. Most deletions go through
 * DeleteElements, which needs an already started transaction and, in workshared files, deletes
 * only the elements it could check out. Static lists carry state between calls.
 * CollectMaterialUsage fills the used material and asset id lists that PurgeMaterialsAndAssets
 * reads. PurgeUnusedViews rebuilds the kept view names and ids that GetViewsToPurge and
 * GetEmptyDraftingViews read, so it must run before them. Many routines do nothing, or return an
 * empty list, while TransmitWorkflow.IsBatchRunning is true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RvBatchTransmit.Components.Enums;
using RvBatchTransmit.ViewModels;
using RvBatchTransmit.Helpers;
using FilteredElementCollector = Autodesk.Revit.DB.FilteredElementCollector;
using View = Autodesk.Revit.DB.View;
using ImportInstance = Autodesk.Revit.DB.ImportInstance;
using Group = Autodesk.Revit.DB.Group;

namespace App.TextRecords
{
    
    /// <summary>
    /// Holds only static members, so the lists below keep their contents across every document
    /// handled in the same session until a method resets them.
    /// </summary>
    internal class CleanupUtilities
    {
        /// <summary>
        /// Integer ids of materials found on any non-type element, with the three lists below
        /// holding the appearance, structural and thermal asset ids of those materials.
        /// CollectMaterialUsage clears and refills all four; PurgeMaterialsAndAssets deletes
        /// anything of those classes whose id is missing from them.
        /// </summary>
        private static List<int> usedMaterialIds = new List<int>();
        private static List<int> usedAppearanceAssetIds = new List<int>();
        private static List<int> usedStructuralAssetIds = new List<int>();
        private static List<int> usedThermalAssetIds = new List<int>();
        /// <summary>
        /// Tolerance compared with XYZ.DistanceTo in HasBasePointChanged, so it is in the same
        /// units as the positions read there; a point that moved by this much or less counts as
        /// unchanged.
        /// </summary>
        public static double DistanceTolerance = PluginUtilities.MillimetresToFeet(1d);
        /// <summary>
        /// One row per base point report: document title, label, then X, Y and Z after
        /// PluginUtilities.FeetToMillimetres. HasBasePointChanged appends two rows per report, and
        /// nothing here clears the list.
        /// </summary>
        public static List<List<string>> ReportRows = new List<List<string>>();
        /// <summary>
        /// Lowercased, trimmed view and sheet names that must survive; PurgeUnusedViews replaces
        /// the list on each call, and GetViewsToPurge and GetEmptyDraftingViews test view names
        /// against it.
        /// </summary>
        private static List<string> viewNamesToKeep = new List<string>();
        /// <summary>
        /// Integer ids of schedule views to keep, rebuilt by PurgeUnusedViews and also consulted by
        /// GetViewsToPurge and GetEmptyDraftingViews.
        /// </summary>
        private static List<int> viewIdsToKeep = new List<int>();

        /// <summary>
        /// In GetHiddenImports, a view-specific import whose owner view has one of these types goes
        /// through the bounding box and crop region test in IsImportHiddenInView; for other owner
        /// views only hiding and category visibility are checked.
        /// </summary>
        private static List<ViewType> cropCheckedViewTypes = new List<ViewType>()
        {
            ViewType.AreaPlan,
            ViewType.CeilingPlan,
            ViewType.Detail,
            ViewType.Elevation,
            ViewType.EngineeringPlan,
            ViewType.FloorPlan,
            ViewType.Section,
            ViewType.ThreeD,
        };

        /// <summary>
        /// View types that GetUnusedSchedulesAndViews never returns; DrawingSheet is in this list,
        /// so sheets are never offered for deletion there.
        /// </summary>
        private static List<ViewType> skippedViewTypes = new List<ViewType>()
        {
            ViewType.ProjectBrowser,
            ViewType.SystemBrowser,
            ViewType.Internal,
            ViewType.Undefined,
            ViewType.DrawingSheet,
        };

        /// <summary>
        /// Browser, internal and report style views: PurgeUnusedViews always keeps these types, and
        /// GetHiddenElements does not scan them.
        /// </summary>
        private static List<ViewType> systemViewTypes = new List<ViewType>()
        {
            ViewType.ProjectBrowser,
            ViewType.SystemBrowser,
            ViewType.Internal,
            ViewType.Undefined,
            ViewType.ColumnSchedule,
            ViewType.CostReport,
            ViewType.LoadsReport,
            ViewType.PanelSchedule,
            ViewType.PresureLossReport,
            ViewType.Report,
        };

        /// <summary>
        /// Categories of these types are left out of the category filter in GetHiddenElements, so
        /// their elements are never reported as hidden.
        /// </summary>
        private static List<CategoryType> excludedCategoryTypes = new List<CategoryType>()
        {
            CategoryType.Invalid,
            CategoryType.Internal,
            CategoryType.AnalyticalModel,
        };

        #region elements

        /// <summary>
        /// Рекурсивная очистка неиспользуемых элементов
        /// </summary>
        public static void PurgeUnusedElements(Document document, int maxPurgeCount)
        {
            // Each pass asks Revit again for unused elements, because deleting one batch can leave
            // further elements unused. The loop has no early exit, so maxPurgeCount passes always
            // run; a value of zero or less does nothing, and in batch mode GetUnusedElementIds
            // returns nothing, so no pass deletes anything.
            for (int i = 0; i < maxPurgeCount; i++)
            {
                var unusedElementIds = GetUnusedElementIds(document);
                if (unusedElementIds.Count > 0)
                {
                    // Each pass commits its own transaction, so the next GetUnusedElements call
                    // sees the previous deletions.
                    using (Transaction transaction = new Transaction(document, PropertyKeys.PurgeUnusedElementsTransaction()))
                    {
                        transaction.Start();
                        DeleteElements(document, unusedElementIds.ToList(), PropertyKeys.PurgeElementsStep());
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// удаляет импортированные cad подложки, привязанные к видам
        /// </summary>
        public static void DeleteViewSpecificImports(MainViewModel viewModel, Document document)
        {
            // Only imports with ViewSpecific set are collected, that is CAD drawn in a single
            // view; model imports stay in place.
            List<ElementId> idsToPurge = new List<ElementId>();
            var col = new FilteredElementCollector(document).OfClass(typeof(ImportInstance)).Cast<ImportInstance>();
            foreach (var import in col)
            {
                if (import.ViewSpecific)
                {
                    idsToPurge.Add(import.Id);
                }
            }

            // Returns before opening a transaction when there is nothing to delete.
            if (idsToPurge.Count == 0) return;

            using (Transaction t = new Transaction(document, PropertyKeys.Delete2dCadTransaction()))
            {
                t.Start();
                foreach (var id in idsToPurge)
                {
                    // The element is fetched again because deleting an earlier id can remove this
                    // one as a dependent, in which case GetElement returns null.
                    Element element = document.GetElement(id);
                    if (element == null) continue;
                    // An element that cannot be deleted is skipped so that one failure does not
                    // stop the rest of the loop or the commit.
                    try
                    {
                        document.Delete(id);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                t.Commit();
            }
        }
        #endregion

        #region workset

        /// <summary>
        /// Переносит импортированные cad элементы в отдельный рабочий набор, создавая его при необходимости
        /// </summary>
        public static void AssignImportsToWorkset(Document document)
        {
            // Worksets exist only in workshared files, so both batch mode and non-workshared
            // documents leave the document unchanged.
            if (TransmitWorkflow.IsBatchRunning) return;
            if (!document.IsWorkshared) return;
            // попытка найти существующий workset
            int cadLinksWorksetId = -1;
            var filteredWorksetCollector = new FilteredWorksetCollector(document);
            // очень важно добавить типы рабочих наборов
            filteredWorksetCollector.OfKind(WorksetKind.UserWorkset);
            // Matches by equality after lowercasing and trimming, so the text from
            // PropertyKeys.CadLinksWorksetMatch() only matches if it is itself lowercase and
            // trimmed; the first match wins.
            foreach (var workset in filteredWorksetCollector)
            {
                string worksetName = workset.Name.ToLower().Trim();
                if (worksetName == PropertyKeys.CadLinksWorksetMatch())
                {
                    cadLinksWorksetId = workset.Id.IntegerValue;
                    break;
                }
            }

            // GetCallerName returns the name of the method that calls it, so this transaction is
            // named after AssignImportsToWorkset.
            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                // создаем рабочий набор, если он не найден
                if (cadLinksWorksetId == -1)
                {
                    // The workset is created inside the same transaction so its id exists before
                    // any import is moved into it.
                    cadLinksWorksetId = Workset.Create(document, PropertyKeys.CadLinksWorksetName()).Id.IntegerValue;
                }

                FilteredElementCollector col = new FilteredElementCollector(document).OfClass(typeof(ImportInstance));
                foreach (Element element in col)
                {
                    // ELEM_PARTITION_PARAM holds an element's workset as an integer id. Imports
                    // for which PluginUtilities.IsSettable is false keep their workset, and
                    // nothing is logged for them.
                    var p = element.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);

                    // -1002053 elem partition param 
                    if (PluginUtilities.IsSettable(p))
                        p.Set(cadLinksWorksetId);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// удаляет виды, которые не нужно сохранять
        /// </summary>
        public static void PurgeUnusedViews(MainViewModel viewModel, Document document)
        {
            // Kept names come from four places: the four export view names on the view model, and
            // the free text in ViewsToKeepVM.ViewNamesToKeep. Each name is trimmed and lowercased,
            // so "  Level 1 " and "level 1" count as the same.
            bool keepScheduleSheetInstanceViews = RvBatchTransmit.App.Data.ViewsToKeepVM.KeepViewsOnSheets;
            var viewTypeFiltersFromUserInput = RvBatchTransmit.App.Data.ViewTypeData.Where(item => item.IsChecked)
                .Select(item => item.Type);
            // The static list is replaced, not cleared, so names kept for a previous document do
            // not carry over into this one.
            viewNamesToKeep = new List<string>();
            if (viewModel.RvtViewName != null)
            {
                var name = viewModel.RvtViewName.Trim().ToLower();
                viewNamesToKeep.Add(name);
            }

            List<string> names = new List<string>()
            {
                viewModel.NwcViewName,
                viewModel.IfcViewName,
                viewModel.DwgViewName,
            };
            foreach (var name in names)
            {
                if (name != null)
                    viewNamesToKeep.Add(name.Trim().ToLower());
            }

            string namesInput = RvBatchTransmit.App.Data.ViewsToKeepVM.ViewNamesToKeep;
            if (namesInput != null)
            {
                // The text is split on the separators returned by PropertyKeys.Comma(),
                // Semicolon() and NewLine(). Blank pieces, such as those from two separators in a
                // row, are dropped after trimming.
                string[] splittedNamesInput = namesInput.Split(new string[] { PropertyKeys.Comma(), PropertyKeys.Semicolon(), PropertyKeys.NewLine() }, StringSplitOptions.None);
                foreach (var item in splittedNamesInput)
                {
                    var formattedName = item.Trim().ToLower();
                    if (formattedName.Length > 0)
                    {
                        viewNamesToKeep.Add(formattedName);
                    }
                }
            }

            viewIdsToKeep = new List<int>();
            // Schedules kept: with the checkbox set, every schedule placed on any sheet; with name
            // input present, schedules placed on a sheet whose lowercased name is in
            // viewNamesToKeep. The two rules can add the same id twice, which is harmless for
            // Contains checks.
            if (keepScheduleSheetInstanceViews || namesInput != null)
            {
                var col3 = new FilteredElementCollector(document).OfClass(typeof(ScheduleSheetInstance));
                foreach (ScheduleSheetInstance s in col3)
                {
                    // ScheduleId is the schedule view shown by the sheet instance; it is stored as
                    // an int so it can be compared with view ids in the filter at the end.
                    int scheduleId = ElementIdConverter.GetIntegerValue(s.ScheduleId);
                    // если заданы чек бокс condition
                    if (keepScheduleSheetInstanceViews)
                    {
                        viewIdsToKeep.Add(scheduleId);
                    }

                    if (namesInput != null)
                    {
                        ViewSheet sheet = document.GetElement(s.OwnerViewId) as ViewSheet;
                        // OwnerViewId is the sheet that carries the schedule instance; sheet names
                        // are normalised the same way as the kept names.
                        if (sheet != null && viewNamesToKeep.Contains(sheet.Name.Trim().ToLower()))
                        {
                            viewIdsToKeep.Add(scheduleId);
                        }
                    }
                }
            }

            // Получение всех видов в документе.    
            var viewsToPurge = new List<ElementId>();
            // Builds the delete list; the schedule ids gathered above are removed from it only at
            // the end, after every view has been checked.
            var col2 = new FilteredElementCollector(document);
            foreach (View v in col2.OfClass(typeof(View)))
            {
                // Sheets are handled by PurgeUnusedSheets, so they never enter this list.
                if (v is ViewSheet) continue;
                ViewType vtype = v.ViewType;
                if (keepScheduleSheetInstanceViews)
                {
                    if (v.ViewType == ViewType.DrawingSheet)
                    {
                        ViewSheet vs = v as ViewSheet;

                        foreach (ElementId scheduleInstanceId in vs.GetAllPlacedViews())
                        {
                            View view = document.GetElement(scheduleInstanceId) as View;
                            if (view.ViewType == ViewType.Schedule)
                            {
                                viewIdsToKeep.Add(ElementIdConverter.GetIntegerValue(scheduleInstanceId));
                            }
                        }
                    }
                }

                // проверка фильтров видов из формы
                if (viewTypeFiltersFromUserInput.Contains(vtype) || systemViewTypes.Contains(vtype))
                {
                    // A view whose type is ticked in ViewTypeData, or is one of systemViewTypes,
                    // is kept. viewTypeFiltersFromUserInput is a deferred LINQ query, so it reads
                    // App.Data again for every view.
                    continue;
                }

                // если вид указан как основной вид запуска
                if (viewNamesToKeep.Contains(v.Name.Trim().ToLower()))
                {
                    // Views named as export views or listed by the user are kept whatever their
                    // type.
                    continue;
                }

                if (keepScheduleSheetInstanceViews)
                {
                    // With the keep-on-sheets option set, a non-null sheet number or sheet name on
                    // the view is taken to mean it is placed on a sheet, and the view is kept.
                    Parameter para1 = v.get_Parameter(BuiltInParameter.VIEWER_SHEET_NUMBER);
                    Parameter para2 = v.get_Parameter(BuiltInParameter.VIEWER_SHEET_NAME);
                    string sheetNumber = para1?.AsString();
                    string sheetName = para2?.AsString();
                    if (sheetName != null || sheetNumber != null)
                    {
                        continue;
                    }
                }

                viewsToPurge.Add(v.Id);
            }

            // Removes the schedule ids collected above. For example, a schedule with id 512 that
            // sits on a kept sheet was added to viewsToPurge by the loop, but it is dropped here.
            var viewIdsToPurge = viewsToPurge.Where(id => !viewIdsToKeep.Contains(ElementIdConverter.GetIntegerValue(id))).ToList();
            // DeleteElements does not open a transaction itself, so one transaction wraps the
            // whole delete and is committed once.
            using (Transaction transaction = new Transaction(document, PropertyKeys.PurgeViewsTransaction()))
            {
                transaction.Start();
                DeleteElements(document, viewIdsToPurge, PropertyKeys.PurgeViewsStep());
                transaction.Commit();
            }
        }

        public static void PurgeUnusedSheets(MainViewModel viewModel, Document document)
        {
            // With KeepSheetsWithViews set, any sheet that holds at least one viewport or schedule
            // instance survives; sheet numbers listed by the user survive in every case.
            bool keepSheetsWithViews = RvBatchTransmit.App.Data.SheetsToKeepVM.KeepSheetsWithViews;
            List<int> scheduleIds = new List<int>();
            if (keepSheetsWithViews)
            {
                var col2 = new FilteredElementCollector(document).OfClass(typeof(ScheduleSheetInstance));
                // The OwnerViewId of a schedule instance is its sheet, so this list holds one
                // entry per instance and a sheet with two schedules appears twice.
                scheduleIds = col2.Select(a => ElementIdConverter.GetIntegerValue(a.OwnerViewId)).ToList();
                col2.Dispose();
            }

            List<string> formattedSheetNumbersFromUser = new List<string>();
            string sheetNumberFromUserInput = RvBatchTransmit.App.Data.SheetsToKeepVM.SheetNumbersToKeep;
            if (sheetNumberFromUserInput != null)
            {
                string[] splittedSheetNumberInput = sheetNumberFromUserInput.Split(new string[] { PropertyKeys.Comma(), PropertyKeys.Semicolon(), PropertyKeys.NewLine() }, StringSplitOptions.None);
                foreach (var item in splittedSheetNumberInput)
                {
                    var formattedSheetNumber = item.Trim().ToLower();
                    if (formattedSheetNumber.Length > 0)
                    {
                        formattedSheetNumbersFromUser.Add(formattedSheetNumber);
                    }
                }
            }

            // Получение всех листов в документе.    
            var sheetsToPurge = new List<ElementId>();
            var col = new FilteredElementCollector(document)
                .OfClass(typeof(ViewSheet))
                .WhereElementIsNotElementType();
            foreach (ViewSheet s in col)
            {
                // Sheet numbers are compared after trimming and lowercasing, matching how the user
                // input was normalised.
                if (formattedSheetNumbersFromUser.Contains(s.SheetNumber.Trim().ToLower()))
                {
                    continue;
                }

                string sheetNameLower = s.Name.ToLower();
                // Sheets whose name contains both the PropertyKeys.CoverName() and
                // PropertyKeys.SheetName() texts are always kept; FindOrCreateSheetView tests
                // title block names with the same two texts.
                if (sheetNameLower.Contains(PropertyKeys.CoverName()) && sheetNameLower.Contains(PropertyKeys.SheetName()))
                {
                    continue;
                }

                if (keepSheetsWithViews)
                {
                    int sheetId = ElementIdConverter.GetIntegerValue(s.Id);
                    // Adds placed views to schedule instances on this sheet. For example, a sheet
                    // with no viewports and two schedules gets 0 + 2 = 2 and is kept; only a count
                    // of 0 lets it be deleted.
                    int count = s.GetAllPlacedViews().Count;
                    count += scheduleIds.Where(a => a == sheetId).Count();
                    if (count > 0)
                    {
                        continue;
                    }
                }

                sheetsToPurge.Add(s.Id);
            }

            // The collector is disposed before the transaction starts; only the gathered ids are
            // used after this point.
            col.Dispose();
            using (Transaction transaction = new Transaction(document, PropertyKeys.PurgeSheetsTransaction()))
            {
                transaction.Start();
                DeleteElements(document, sheetsToPurge, PropertyKeys.PurgeSheetsStep());
                transaction.Commit();
            }
        }

        /// <summary>
        /// закрепляет оси, уровни, импорты и связанные модели
        /// </summary>
        public static void PinGridsAndLevels(Document document)
        {
            // Pins all levels, grids, imports and Revit link instances, except in batch mode.
            if (TransmitWorkflow.IsBatchRunning) return;
            // gridIds gathers multi-segment grids and standalone grids. allGridsIds holds the
            // segment grids of each multi-segment grid, so those segments are left out and only
            // their parent element is pinned.
            List<ElementId> gridIds = new List<ElementId>();
            List<ElementId> allGridsIds = new List<ElementId>();
            // grids
            var multiSegmentGrids = new FilteredElementCollector(document)
                .OfClass(typeof(MultiSegmentGrid))
                .WhereElementIsNotElementType();
            foreach (MultiSegmentGrid m in multiSegmentGrids)
            {
                gridIds.Add(m.Id);
                foreach (var msgId in m.GetGridIds())
                {
                    allGridsIds.Add(msgId);
                }
            }

            var allGrids = new FilteredElementCollector(document)
                .OfClass(typeof(Grid))
                .WhereElementIsNotElementType().ToElementIds();
            foreach (ElementId item in allGrids)
            {
                // Any grid that is not a segment of a multi-segment grid is pinned on its own.
                if (!allGridsIds.Contains(item))
                {
                    gridIds.Add(item);
                }
            }

            List<ElementFilter> categoryFilters = new List<ElementFilter>();
            categoryFilters.Add(new ElementClassFilter(typeof(Level)));
            categoryFilters.Add(new ElementClassFilter(typeof(ImportInstance)));
            categoryFilters.Add(new ElementClassFilter(typeof(RevitLinkInstance)));
            LogicalOrFilter categoryFilter = new LogicalOrFilter(categoryFilters);
            // These are class filters joined with OR, so each element of any of the three classes
            // is collected once; type elements are excluded.
            var elementIds = new FilteredElementCollector(document)
                .WherePasses(categoryFilter)
                .WhereElementIsNotElementType()
                .ToElementIds().ToList();
            elementIds.AddRange(gridIds);
            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                foreach (var item in elementIds)
                {
                    // Pinned is set only when it is still false, so elements that are already
                    // pinned are not modified.
                    Element element = document.GetElement(item);
                    if (!element.Pinned)
                    {
                        element.Pinned = true;
                    }
                }

                transaction.Commit();
            }
        }

        public static void UngroupMatchingGroups(Document document)
        {
            // Ungroups every group whose type name matches the regular expression
            // PropertyKeys.ArrayGroupPattern(), except in batch mode.
            if (TransmitWorkflow.IsBatchRunning) return;
            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                FilteredElementCollector col = new FilteredElementCollector(document).OfClass(typeof(Group));
                // ToList takes a snapshot of the groups first, because ungrouping deletes the
                // group element while the loop is still running.
                foreach (Element e in col.ToList())
                {
                    // ELEM_TYPE_PARAM read with AsValueString gives the group type name, which is
                    // lowercased and trimmed before the regex test.
                    string typeName = e.get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM).AsValueString();
                    if (Regex.IsMatch(typeName.ToLower().Trim(), PropertyKeys.ArrayGroupPattern()))
                    {
                        ((Group)e).UngroupMembers();
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// переносит уровни и оси в отдельный рабочий набор
        /// </summary>
        public static void MoveLevelsAndGridsToWorkset(Document document)
        {
            // Puts every level and grid into one user workset, and creates that workset first if
            // none matches.
            if (TransmitWorkflow.IsBatchRunning) return;
            if (!document.IsWorkshared) return;
            int levelsAndGridsWorksetId = -1;
            var filteredWorksetCollector = new FilteredWorksetCollector(document)
                .OfKind(WorksetKind.UserWorkset);
            foreach (var workset in filteredWorksetCollector)
            {
                // Unlike AssignImportsToWorkset, this looks for the key text anywhere in the
                // lowercased name and does not trim, so any workset name containing
                // PropertyKeys.LevelsAndGridsWorksetMatch() qualifies; the first one found is
                // used.
                string worksetName = workset.Name.ToLower();
                if (worksetName.Contains(PropertyKeys.LevelsAndGridsWorksetMatch()))
                {
                    levelsAndGridsWorksetId = workset.Id.IntegerValue;
                    break;
                }
            }

            if (levelsAndGridsWorksetId == -1)
            {
                // The workset is created and committed in a transaction of its own, so it already
                // exists when the move transaction below starts.
                using (Transaction transaction = new Transaction(document, PropertyKeys.CreateLevelsAndGridsWorksetTransaction()))
                {
                    transaction.Start();
                    levelsAndGridsWorksetId = Workset.Create(document, PropertyKeys.LevelsAndGridsWorksetName()).Id.IntegerValue;
                    transaction.Commit();
                }
            }

            ElementClassFilter levelFilter = new ElementClassFilter(typeof(Level));
            ElementClassFilter gridFilter = new ElementClassFilter(typeof(Grid));
            LogicalOrFilter categoryFilter = new LogicalOrFilter(levelFilter, gridFilter);
            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                foreach (var element in new FilteredElementCollector(document)
                             .WherePasses(categoryFilter).WhereElementIsNotElementType().ToList())
                {
                    // Elements already on the target workset are left alone.
                    if (element.WorksetId.IntegerValue != levelsAndGridsWorksetId)
                    {
                        // try ungroup
                        var tryGroup = element.GroupId;
                        // A level or grid inside a group has that whole group ungrouped, which
                        // releases every other member too, before its workset parameter is set.
                        if (tryGroup != null && tryGroup != ElementId.InvalidElementId)
                        {
                            var g = document.GetElement(tryGroup) as Group;
                            if (g != null)
                            {
                                g.UngroupMembers();
                            }
                        }

                        // reassign workset
                        Parameter worksetParameter = element.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);
                        // Elements whose workset parameter cannot be set stay where they are;
                        // their id goes to both the file log and the on-screen log.
                        if (PluginUtilities.IsSettable(worksetParameter))
                        {
                            worksetParameter.Set(levelsAndGridsWorksetId);
                        }
                        else
                        {
                            string message = PropertyKeys.CouldNotMoveElement() + element.Id + PropertyKeys.ToItsWorkset();
                            TransmitWorkflow.WriteLog(null, message, 0);
                            TransmitWorkflow.AppendLog(message, null);
                        }
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// удаляет все типы связанных cad файлов
        /// </summary>
        public static void DeleteCadLinkTypes(MainViewModel viewModel, Document document)
        {
            // Every CADLinkType is collected whether or not any instance uses it.
            List<ElementId> emptyIdsToPurge = new List<ElementId>();
            var col = new FilteredElementCollector(document).OfClass(typeof(CADLinkType));
            foreach (Element element in col)
            {
                emptyIdsToPurge.Add(element.Id);
            }

            // Deletion follows the same pattern as DeleteViewSpecificImports: look each id up
            // again, then try to delete it and ignore any failure for that one id.
            using (Transaction transaction = new Transaction(document, PropertyKeys.DeleteLinksTransaction()))
            {
                transaction.Start();
                foreach (var id in emptyIdsToPurge)
                {
                    Element element = document.GetElement(id);
                    if (element == null) continue;
                    try
                    {
                        document.Delete(id);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                transaction.Commit();
            }
        }

        public static void DeletePointCloudInstances(MainViewModel viewModel, Document document)
        {
            // Only point cloud instances are collected here; their types are not deleted by this
            // method.
            List<ElementId> emptyIdsToPurge = new List<ElementId>();
            var col = new FilteredElementCollector(document).OfClass(typeof(PointCloudInstance));
            foreach (Element element in col)
            {
                emptyIdsToPurge.Add(element.Id);
            }

            using (Transaction transaction = new Transaction(document, PropertyKeys.DeletePointCloudsTransaction()))
            {
                transaction.Start();
                foreach (var id in emptyIdsToPurge)
                {
                    Element element = document.GetElement(id);
                    if (element == null) continue;
                    try
                    {
                        document.Delete(id);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// удаляет связанные revit модели
        /// </summary>
        public static void DeleteRevitLinkTypes(MainViewModel viewModel, Document document)
        {
            // Deletes every Revit link type; the transaction uses the same name key as
            // DeleteCadLinkTypes.
            List<ElementId> emptyIdsToPurge = new List<ElementId>();
            var col = new FilteredElementCollector(document).OfClass(typeof(RevitLinkType));
            foreach (Element element in col)
            {
                emptyIdsToPurge.Add(element.Id);
            }

            using (Transaction transaction = new Transaction(document, PropertyKeys.DeleteLinksTransaction()))
            {
                transaction.Start();
                foreach (var id in emptyIdsToPurge)
                {
                    Element element = document.GetElement(id);
                    if (element == null) continue;
                    try
                    {
                        document.Delete(id);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Проверяет, изменились ли координаты Revit проекта согласно опорной точке
        /// </summary>
        public static bool HasBasePointChanged(Document document)
        {
            // The collector is enumerated once for each Where/First below. The document must
            // contain both a non-shared project base point and a shared survey point, otherwise
            // First throws InvalidOperationException.
            var co = new FilteredElementCollector(document)
                .OfClass(typeof(BasePoint))
                .WhereElementIsNotElementType().Cast<BasePoint>();

            BasePoint projectBasePoint = co.Where(a => !a.IsShared).First();
            BasePoint surveyPoint = co.Where(a => a.IsShared).First();

            XYZ position = PluginUtilities.GetPosition(projectBasePoint);
            XYZ sharedPosition = PluginUtilities.GetPosition(surveyPoint);
            string message = string.Empty;
            // The first call in a session has no stored points yet, so it records this document's
            // positions as the reference and sets a message. As a result, that first call always
            // adds report rows.
            if (TransmitWorkflow.ProjectBasePoint == null || TransmitWorkflow.SurveyPoint == null)
            {
                TransmitWorkflow.ProjectBasePoint = position;
                TransmitWorkflow.SurveyPoint = sharedPosition;
                message = PropertyKeys.BasePointRecorded();
            }

            // Each point is compared with the stored reference. For example, a point that moved
            // 0.5 mm stays within the 1 mm tolerance and counts as unchanged.
            bool projectBasePointMoved = position.DistanceTo(TransmitWorkflow.ProjectBasePoint) > CleanupUtilities.DistanceTolerance;
            bool surveyPointMoved = sharedPosition.DistanceTo(TransmitWorkflow.SurveyPoint) > CleanupUtilities.DistanceTolerance;
            // The single | evaluates all three bools; they are already computed, so this only
            // decides whether the two report rows are written.
            if (message.Length > 0 | projectBasePointMoved | surveyPointMoved)
            {
                var logInfo = new List<string>()
                {
                    document.Title,
                    message + PropertyKeys.ProjectBasePointSuffix(),
                    PluginUtilities.FeetToMillimetres(position.X).ToString(),
                    PluginUtilities.FeetToMillimetres(position.Y).ToString(),
                    PluginUtilities.FeetToMillimetres(position.Z).ToString(),
                };
                CleanupUtilities.ReportRows.Add(logInfo);
                var logInfo2 = new List<string>()
                {
                    document.Title,
                    message + PropertyKeys.SurveyPointSuffix(),
                    PluginUtilities.FeetToMillimetres(sharedPosition.X).ToString(),
                    PluginUtilities.FeetToMillimetres(sharedPosition.Y).ToString(),
                    PluginUtilities.FeetToMillimetres(sharedPosition.Z).ToString(),
                };
                CleanupUtilities.ReportRows.Add(logInfo2);
            }

            // The first call returns false because it compares the positions with themselves;
            // report rows are written even when it returns false.
            return projectBasePointMoved | surveyPointMoved;
        }

        #endregion

        #region basepoint

        /// <summary>
        /// находит лист с нужной основной надписью или загружает семейство и создает его
        /// </summary>
        public static ElementId FindOrCreateSheetView(Document document)
        {
            // Returns the sheet that owns the first title block instance whose name contains both
            // the cover and sheet key texts. Otherwise it loads the title block family and creates
            // a new sheet.
            foreach (FamilyInstance f in new FilteredElementCollector(document)
                         .OfCategory(BuiltInCategory.OST_TitleBlocks)
                         .WhereElementIsNotElementType())
            {
                string sheetNameLower = f.Name.ToLower();
                if (sheetNameLower.Contains(PropertyKeys.CoverName()) && sheetNameLower.Contains(PropertyKeys.SheetName()))
                {
                    return f.OwnerViewId;
                }
            }

            // The family file name depends on TransmitWorkflow.RevitVersion; ExtractResourceFile
            // writes the embedded copy into the config folder, unless a file of that name is
            // already there.
            string fileName = string.Format(PropertyKeys.TitleBlockFileNameFormat(), TransmitWorkflow.RevitVersion.ToString());
            var sheetPath = ExtractResourceFile(fileName);
            IFamilyLoadOptions lo = new FamilyLoadOptions();
            Family f2 = null;
            using (Transaction transaction = new Transaction(document, PropertyKeys.CreateSheetTransaction()))
            {
                transaction.Start();
                // FamilyLoadOptions decides what happens if the family is already loaded; the
                // first type id of the loaded family is then used for the new sheet.
                document.LoadFamily(sheetPath, lo, out f2);
                ElementId titleBlockTypeId = f2.GetFamilySymbolIds().First();
                ViewSheet viewSheet = ViewSheet.Create(document, titleBlockTypeId);
                // The new sheet gets the transmittal sheet number and name from PropertyKeys; the
                // id is returned after the commit.
                viewSheet.SheetNumber = PropertyKeys.TransmittalSheetNumber();
                viewSheet.Name = PropertyKeys.TransmittalSheetName();
                transaction.Commit();
                return viewSheet.Id;
            }
        }

        #endregion

        #region views and sheets

        public static void SetStartingView(Document document, string name)
        {
            // The name is trimmed and lowercased once, and each view name is normalised the same
            // way before comparison.
            name = name.Trim().ToLower();
            FilteredElementCollector colStartViews = new FilteredElementCollector(document)
                .OfClass(typeof(StartingViewSettings));
            // Only the StartingViewSettings elements that TransmitWorkflow.CheckoutElementList
            // returns are edited. An empty result is logged and the document is left unchanged.
            var col = TransmitWorkflow.CheckoutElementList(document, colStartViews.ToList());
            if (!col.Any())
            {
                string message = PropertyKeys.NoStartingViewSettings();
                TransmitWorkflow.WriteLog(null, message, 0);
                TransmitWorkflow.AppendLog(message, null);
            }
            else
            {
                var views = new FilteredElementCollector(document)
                    .OfClass(typeof(View))
                    .WhereElementIsNotElementType()
                    .Cast<View>();
                using (Transaction transaction = new Transaction(document, PropertyKeys.SetStartingViewTransaction()))
                {
                    transaction.Start();
                    foreach (var element in col)
                    {
                        StartingViewSettings settings = (StartingViewSettings)element;
                        // The first view whose normalised name matches becomes the starting view.
                        // If no view matches, the setting stays as it was and nothing is logged.
                        // views is re-evaluated for each settings element.
                        foreach (var v in views)
                        {
                            if (v.Name.Trim().ToLower() == name)
                            {
                                settings.ViewId = v.Id;
                                break;
                            }
                        }
                    }

                    transaction.Commit();
                }
            }
        }

        #endregion


        #region worksChanges.cs

        internal static List<ElementId> GetNonPrimaryDesignOptions(Document document)
        {
            // Collects every design option that is not primary, whatever option set it belongs to;
            // callers decide what to do with the ids.
            List<ElementId> designOptionIds = new();
            foreach (DesignOption designOption in new FilteredElementCollector(document)
                         .OfClass(typeof(DesignOption)))
            {
                if (designOption.IsPrimary == false)
                {
                    designOptionIds.Add(designOption.Id);
                }
            }

            return designOptionIds;
        }

        public static void DeleteElementsInHiddenWorksets(Document document)
        {
            // One transaction covers all hidden worksets; DeleteElements runs inside it once per
            // workset.
            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                FilteredWorksetCollector worksets = new FilteredWorksetCollector(document).OfKind(WorksetKind.UserWorkset);
                foreach (var workset in worksets)
                {
                    // Only user worksets that are not visible by default have their elements
                    // deleted.
                    if (workset.IsVisibleByDefault) continue;
                    ElementWorksetFilter worksetFilter = new ElementWorksetFilter(workset.Id);
                    // The inverted category filter keeps levels out of the deletion, even when
                    // they sit on a hidden workset.
                    ElementCategoryFilter notLevelsFilter = new ElementCategoryFilter(BuiltInCategory.OST_Levels,
                        true);
                    // https://forum.dynamobim.com/t/get-all-elements-within-a-view-including-elements-from-links/43857/6
                    var elementsOnHiddenWorkset = new FilteredElementCollector(document)
                        .WhereElementIsNotElementType()
                        .WherePasses(worksetFilter)
                        .WherePasses(notLevelsFilter)
                        .ToElementIds().ToList();
                    // Non-type elements of the workset, apart from levels, are deleted; in
                    // workshared files, elements that cannot be checked out are logged and skipped
                    // by DeleteElements.
                    DeleteElements(document, elementsOnHiddenWorkset, PropertyKeys.DeleteElementsInHiddenWorksetsStep());
                }

                transaction.Commit();
            }
        }

        public static DefinitionFile OpenSharedParameterFile()
        {
            string sharedFilePath = null;
            // Revit versions before 2020 use a separate shared parameter file name; after that,
            // both branches do the same thing.
            if (TransmitWorkflow.RevitVersion < 2020)
            {
                sharedFilePath = PropertyKeys.SharedParameters2019FileName();
                // File.Exists on a bare file name checks the process's current directory. If the
                // file is not there, the embedded copy is written to the config folder and that
                // path is used.
                if (!File.Exists(sharedFilePath))
                {
                    sharedFilePath = ExtractResourceFile(PropertyKeys.SharedParameters2019FileName());
                }
            }
            else
            {
                sharedFilePath = PropertyKeys.SharedParametersFileName();
                if (!File.Exists(sharedFilePath))
                {
                    sharedFilePath = ExtractResourceFile(PropertyKeys.SharedParametersFileName());
                }
            }
            
            // Setting SharedParametersFilename changes the application-wide shared parameter file
            // for the session, and OpenSharedParameterFile then reads that file.
            RvBatchTransmit.App.Session.Application.SharedParametersFilename = sharedFilePath;
            return RvBatchTransmit.App.Session.Application.OpenSharedParameterFile();
        }

        private static string ExtractResourceFile(string fileName)
        {
            string tempPath = Path.Combine(RvBatchTransmit.App.Session.ConfigFolder, fileName);
            // An existing file at the target path is reused and never overwritten, so a copy
            // extracted earlier stays in use.
            if (!File.Exists(tempPath))
            {
                // The manifest resource name comes from PropertyKeys.ResourceNameFormat() with the
                // file name filled in; the whole resource is read into one buffer sized from the
                // stream length, then written out.
                string pathPattern = string.Format(PropertyKeys.ResourceNameFormat(), fileName);
                // write to temp
                using (Stream item = Assembly.GetExecutingAssembly().GetManifestResourceStream(pathPattern))
                {
                    byte[] bytArray = new byte[item.Length];
                    item.Read(bytArray, 0, bytArray.Length);
                    using (FileStream f = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                    {
                        f.Write(bytArray, 0, bytArray.Length);
                    }
                }
            }

            return tempPath;
        }

        /// <summary>
        /// in case of workshared we should update the path type upon opening model later
        /// необходимо поставить самым первым методом и обновлять при последующих исправлениях, иначе прольются все реляционные пути
        /// </summary>
        public static void SetLinkPathType(Document document, RvtRefType refType)
        {
            // Applies only to Revit link types loaded from a local path; NoChange and batch mode
            // leave every link as it is.
            if (TransmitWorkflow.IsBatchRunning) return;
            if (refType == RvtRefType.NoChange) return;
            // Any RvtRefType other than Relative (and NoChange) is treated as Absolute.
            PathType pathType = refType == RvtRefType.Relative ? PathType.Relative : PathType.Absolute;
            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                foreach (var item in new FilteredElementCollector(document).OfClass(typeof(RevitLinkType)))
                {
                    RevitLinkType link = (RevitLinkType)item;
                    // если файл не локальный, то не трогаем
                    if (!link.IsFromLocalPath())
                        continue;

                    // Links that already have the requested path type are skipped, so only
                    // differing links are changed.
                    if (link.PathType == pathType) continue;

                    link.PathType = pathType;
                }

                transaction.Commit();
            }
        }

        internal static void CreateIsometricView(Document document, string phaseName)
        {
            // Creates a new isometric coordination view, except in batch mode.
            if (TransmitWorkflow.IsBatchRunning) return;
            ElementId phaseFilterId = null;
            // The phase filter is matched by lowercased name against
            // PropertyKeys.ShowCompletePhaseFilterName(); if none matches, phaseFilterId stays
            // null and the phase filter step is skipped.
            foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(PhaseFilter)))
            {
                if (element.Name.ToLower() == PropertyKeys.ShowCompletePhaseFilterName())
                {
                    phaseFilterId = element.Id;
                    break;
                }
            }

            // The names of all existing views are passed to StringExtensions.MakeUnique together
            // with phaseName to produce the new view's name.
            List<string> formattedViewNames = new FilteredElementCollector(document).OfClass(typeof(View))
                .WhereElementIsNotElementType()
                .Select(a => a.Name).ToList();

            string viewName = StringExtensions.MakeUnique(phaseName, formattedViewNames);
            ElementId viewTypeFor3dViewId = TransmitWorkflow.Find3dViewFamilyTypeId(document);
            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                View3D view3D = View3D.CreateIsometric(document,
                    viewTypeFor3dViewId);
                view3D.Name = viewName;
                ElementId viewTemplateId = view3D.ViewTemplateId;
                // Any view template on the new view is detached, so the visibility settings below
                // are applied to the view itself.
                if (viewTemplateId != null && viewTemplateId != ElementId.InvalidElementId)
                {
                    view3D.ViewTemplateId = ElementId.InvalidElementId;
                }

                // Point clouds, imports, annotations, coordination model handles and analytical
                // categories are hidden in the new view.
                view3D.ArePointCloudsHidden = true;
                view3D.AreImportCategoriesHidden = true;
                view3D.AreAnnotationCategoriesHidden = true;
                view3D.AreCoordinationModelHandlesHidden = true;
                view3D.AreAnalyticalModelCategoriesHidden = true;
                // отключаем заданные категории
                foreach (BuiltInCategory builtCategory in TransmitWorkflow.HiddenCategories)
                {
                    // Categories listed in TransmitWorkflow.HiddenCategories are hidden only where
                    // the view allows that category to be hidden; the others are skipped without a
                    // message.
                    ElementId categoryId = new ElementId(builtCategory);
                    if (view3D.CanCategoryBeHidden(categoryId)) view3D.SetCategoryHidden(categoryId, true);
                }

                // set phase to lastone
                PhaseArray phaseArray = document.Phases;
                // document.Phases is in phase order, so index Size - 1 is the last phase. For
                // example, with three phases, index 2 is used.
                Phase lastPhase = phaseArray[phaseArray.Size - 1];

                // If the phase parameter cannot be set, the view keeps its default phase and a
                // message is written to both logs; the transaction still commits.
                var ph1 = view3D.get_Parameter(BuiltInParameter.VIEW_PHASE);
                if (PluginUtilities.IsSettable(ph1))
                {
                    ph1.Set(lastPhase.Id);
                }
                else
                {
                    string message = PropertyKeys.CoordViewPhaseNotSet();
                    TransmitWorkflow.WriteLog(null, message, 0);
                    TransmitWorkflow.AppendLog(message, null);
                }

                // set phase filter
                if (phaseFilterId != null)
                {
                    // The phase filter is applied the same way: it is set when the parameter is
                    // settable, and otherwise the failure is logged.
                    var ph2 = view3D.get_Parameter(BuiltInParameter.VIEW_PHASE_FILTER);
                    if (PluginUtilities.IsSettable(ph2))
                    {
                        ph2.Set(phaseFilterId);
                    }
                    else
                    {
                        string message = PropertyKeys.CoordViewPhaseFilterNotSet();
                        TransmitWorkflow.WriteLog(null, message, 0);
                        TransmitWorkflow.AppendLog(message, null);
                    }
                }

                // commit
                transaction.Commit();
            }
        }

        public static void ApplyLinkWorkset(Document document, RvtLinkWorkset linkWorkset)
        {
            // Dispatches on the option: Common puts every link instance into one workset, Separate
            // gives each link a workset named after its file, and NoChange does nothing.
            if (linkWorkset == RvtLinkWorkset.NoChange)
                return;

            if (linkWorkset == RvtLinkWorkset.Common)
            {
                MoveRevitLinksToCommonWorkset(document);
            }
            else if (linkWorkset == RvtLinkWorkset.Separate)
            {
                MoveRevitLinksToSeparateWorksets(document);
            }
        }

        /// <summary>
        /// поставить в один рабочий набор все модели
        /// </summary>
        public static void MoveRevitLinksToCommonWorkset(Document document)
        {
            if (TransmitWorkflow.IsBatchRunning) return;
            if (!document.IsWorkshared) return;
            int newWorksetId = -1;
            var filteredWorksetCollector = new FilteredWorksetCollector(document)
                .OfKind(WorksetKind.UserWorkset);
            foreach (var workset in filteredWorksetCollector)
            {
                string worksetName = workset.Name.ToLower().Trim();
                // Either of two workset names is accepted as the shared links workset; matching is
                // exact after lowercasing and trimming, and the first match wins.
                if (worksetName == PropertyKeys.RevitLinksWorksetMatch() || worksetName == PropertyKeys.LinksWorksetMatch())
                {
                    newWorksetId = workset.Id.IntegerValue;
                    break;
                }
            }

            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                if (newWorksetId == -1)
                {
                    newWorksetId = Workset.Create(document, PropertyKeys.RevitLinksWorksetName()).Id.IntegerValue;
                }

                // Every RevitLinkInstance is moved, including instances that are already in that
                // workset.
                FilteredElementCollector col = new FilteredElementCollector(document)
                    .OfClass(typeof(RevitLinkInstance));
                foreach (Element instance in col)
                {
                    var p = instance.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);
                    // -1002053 elem partition param 
                    if (PluginUtilities.IsSettable(p))
                        p.Set(newWorksetId);
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// атомонтически проставляет рабочие наборы по именам на основе имен
        /// </summary>
        public static void MoveRevitLinksToSeparateWorksets(Document document)
        {
            if (TransmitWorkflow.IsBatchRunning) return;
            if (!document.IsWorkshared) return;
            WorksetTable worksetTable = document.GetWorksetTable();
            // получить все имеющиеся рабочие наборы
            Dictionary<string, WorksetId> worksetIdsOld = new Dictionary<string, WorksetId>();
            var filteredWorksetCollector = new FilteredWorksetCollector(document)
                .OfKind(WorksetKind.UserWorkset);
            foreach (var w in filteredWorksetCollector)
            {
                // Existing user worksets are indexed by lowercased name; if two names differ only
                // in case, the later one replaces the earlier entry.
                worksetIdsOld[w.Name.ToLower()] = w.Id;
            }

            // для каждой модели
            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                FilteredElementCollector col = new FilteredElementCollector(document)
                    .OfClass(typeof(RevitLinkInstance));
                foreach (RevitLinkInstance link in col)
                {
                    // For example, a link to "Arch.rvt" sitting in workset "Links" gives fileName
                    // "Arch". That differs from "Links", so the link is moved to a workset found
                    // under the key "arch", or to a newly created workset "Arch".
                    string fileName = GetLinkName(link);
                    string worksetName = worksetTable.GetWorkset(link.WorksetId).Name;
                    // This comparison is case-sensitive while the lookup is not, so "Arch" in
                    // workset "arch" still goes through the branch and is assigned to that same
                    // workset.
                    if (fileName != worksetName)
                    {
                        WorksetId neededWorksetId = null;
                        worksetIdsOld.TryGetValue(fileName.ToLower(), out neededWorksetId);
                        // если нету в документе такого рабочего набора, то создаем его
                        if (neededWorksetId == null)
                        {
                            neededWorksetId = Workset.Create(document, fileName).Id;
                            // The new workset is added to the dictionary, so further instances of
                            // the same link file reuse it instead of creating another.
                            worksetIdsOld[fileName.ToLower()] = neededWorksetId;
                        }

                        Parameter worksetParameter = link.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);
                        if (PluginUtilities.IsSettable(worksetParameter))
                        {
                            worksetParameter.Set(neededWorksetId.IntegerValue);
                        }
                        else
                        {
                            string message = PropertyKeys.CouldNotMoveLink() + link.Id + PropertyKeys.ToItsWorkset();
                            TransmitWorkflow.WriteLog(null, message, 0);
                            TransmitWorkflow.AppendLog(message, null);
                        }
                    }
                }

                transaction.Commit();
            }
        }

        public static string GetLinkName(RevitLinkInstance element)
        {
            // Reads the link's IMPORT_SYMBOL_NAME display value and drops its last four
            // characters, as in "Arch.rvt" → "Arch". The value must be at least four characters
            // long, otherwise Substring throws.
            Parameter p = element.get_Parameter(BuiltInParameter.IMPORT_SYMBOL_NAME);
            string fileName = p.AsValueString();
            fileName = fileName.Substring(0, fileName.Length - 4);
            return fileName;
        }

        public static void SyncRevitLinkWorksets(Document document)
        {
            if (TransmitWorkflow.IsBatchRunning) return;
            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                FilteredElementCollector col =
                    new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance));
                foreach (RevitLinkInstance link in col)
                {
                    // Moves each link type onto the workset of its instance. When instances of one
                    // type sit in different worksets, the type ends up on the workset of the last
                    // instance processed.
                    RevitLinkType linkType = document.GetElement(link.GetTypeId()) as RevitLinkType;
                    int linkWorksetId = link.WorksetId.IntegerValue;
                    if (linkType.WorksetId.IntegerValue != linkWorksetId)
                    {
                        // https://forums.autodesk.com/t5/revit-api-forum/revit-2022-worksetid-is-no-longer-settable-and-badly-fails-data/m-p/10424676/highlight/true#M56434
                        // каждый параметр необходимо перезаписывать через .Set
                        var p = linkType.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);
                        if (PluginUtilities.IsSettable(p))
                            p.Set(linkWorksetId);
                        else
                        {
                            string message = PropertyKeys.CouldNotMoveLinkType() + linkType.Id + PropertyKeys.ToItsWorkset();
                            TransmitWorkflow.WriteLog(null, message, 0);
                            TransmitWorkflow.AppendLog(message, null);
                        }
                    }
                }

                transaction.Commit();
            }
        }

        public static void SyncCadLinkWorksets(Document document)
        {
            if (TransmitWorkflow.IsBatchRunning) return;
            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                FilteredElementCollector col =
                    new FilteredElementCollector(document).OfClass(typeof(ImportInstance));
                foreach (ImportInstance link in col)
                {
                    // Only imports whose type is a CADLinkType are synced; others are skipped.
                    // Each CAD link type is moved to the workset of its instance.
                    CADLinkType linkType = document.GetElement(link.GetTypeId()) as CADLinkType;
                    if (linkType == null)
                    {
                        continue;
                    }

                    int linkWorksetId = link.WorksetId.IntegerValue;
                    if (linkType.WorksetId.IntegerValue != linkWorksetId)
                    {
                        var p = linkType.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);
                        if (PluginUtilities.IsSettable(p))
                            p.Set(linkWorksetId);
                        else
                        {
                            string message = PropertyKeys.CouldNotMoveCadLinkType() + linkType.Id + PropertyKeys.ToItsWorkset();
                            TransmitWorkflow.WriteLog(null, message, 0);
                            TransmitWorkflow.AppendLog(message, null);
                        }
                    }
                }

                transaction.Commit();
            }
        }

        #endregion


        #region viewSheetPurge.cs

        /// <summary>
        /// Отсекает элементы, которые не могут быть удалены из-за невозможности изменить их рабочий набор
        /// поиск заполутанных имен элементов https://forums.autodesk.com/t5/revit-api-forum/error-transaction-dose-no-commit-all-property-a-document-has/m-p/9777066
        /// dependents elements https://forums.autodesk.com/t5/revit-api-forum/queuing-deleting-elements-across-multiple-documents-performance/m-p/10173979
        /// </summary>
        public static void DeleteElements(Document document, List<ElementId> elementIds, string nameFromStackTrace)
        {
            // elementsToDelete starts as the caller's full list, and elementIds is reduced to ids
            // that still resolve. The caller must have a transaction open, since Document.Delete
            // needs one.
            List<ElementId> elementsToDelete = elementIds;
            elementIds = elementIds.Where(a => document.GetElement(a) != null).ToList();
            // если не воркшейр то пробуем сразу удалить
            if (document.IsWorkshared)
            {
                // важно посчитать количество необходимых id
                elementsToDelete = TransmitWorkflow.CheckoutElementsIfWorkshared(document, elementIds);
                // CheckoutElementsIfWorkshared returns the ids that may be edited. For example, 10
                // live ids with 7 returned gives removedValue = 3, and those 3 ids are logged with
                // the step name.
                int removedValue = elementIds.Count - elementsToDelete.Count;
                if (removedValue > 0)
                {
                    string message =
                        PropertyKeys.CouldNotCheckOut() + removedValue + PropertyKeys.ElementsIn() + nameFromStackTrace + PropertyKeys.Dot();
                    TransmitWorkflow.WriteLog(null, message, 0);
                    TransmitWorkflow.AppendLog(message, null);
                    // Except lists the ids that were not returned by the checkout, joined with
                    // PropertyKeys.IdSeparator().
                    string idss = string.Join(PropertyKeys.IdSeparator(), elementIds.Except(elementsToDelete)
                        .Select(a => a.ToString()));
                    TransmitWorkflow.AppendLog(PropertyKeys.ElementIdsPrefix() + idss, null);
                }
            }

            foreach (var item in elementsToDelete)
            {
                // The lookup is repeated because deleting one element can take dependent elements
                // with it; such ids now resolve to null and are skipped, and any single failing
                // delete is ignored.
                if (document.GetElement(item) == null) continue;
                try
                {
                    document.Delete(item);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        public static List<ElementId> GetViewsToPurge(Document document, MainViewModel viewModel)
        {
            // Reads viewIdsToKeep and viewNamesToKeep as last set by PurgeUnusedViews. Returns ids
            // only and deletes nothing.
            if (TransmitWorkflow.IsBatchRunning) return new List<ElementId>();
            var views = new List<ElementId>();
            var col = new FilteredElementCollector(document).OfClass(typeof(View)).WhereElementIsNotElementType();
            foreach (View e in col)
            {
                // Templates, kept schedule ids and kept names are all excluded before any pattern
                // is tested.
                if (e.IsTemplate) continue;
                // если id в исключениях;
                if (viewIdsToKeep.Contains(ElementIdConverter.GetIntegerValue(e.Id))) continue;
                // если уже найден
                if (viewNamesToKeep.Contains(e.Name.Trim().ToLower()))
                {
                    continue;
                }

                string lowerName = e.Name.ToLower().Trim();
                // Views whose name contains both legend key texts are kept.
                if (lowerName.Contains(PropertyKeys.LegendName()) && lowerName.Contains(PropertyKeys.LegendKeyName()))
                {
                    // legends
                    continue;
                }

                // With PurgeWipViews set, a name containing the WIP text is enough. Otherwise each
                // enabled pattern check runs on its own, so one view can be added more than once.
                if (viewModel.PurgeWipViews && lowerName.Contains(PropertyKeys.WipViewName()))
                {
                    views.Add(e.Id);
                }
                else
                {
                    if (viewModel.PurgeCopiedViews)
                    {
                        // The copied-view pattern applies to every view type; the 3D, drafting and
                        // section patterns below also require the matching ViewType.
                        if (Regex.IsMatch(lowerName.ToLower().Trim(), PropertyKeys.CopiedViewPattern()))
                        {
                            views.Add(e.Id);
                        }
                    }

                    if (viewModel.Purge3dViews)
                    {
                        if (e.ViewType == ViewType.ThreeD && Regex.IsMatch(lowerName.ToLower().Trim(), PropertyKeys.Default3dViewPattern()))
                        {
                            views.Add(e.Id);
                        }
                    }

                    if (viewModel.PurgeDraftingViews)
                    {
                        if (e.ViewType == ViewType.DraftingView && Regex.IsMatch(lowerName.ToLower().Trim(), PropertyKeys.DefaultDraftingViewPattern()))
                        {
                            views.Add(e.Id);
                        }
                    }

                    if (viewModel.PurgeSectionViews)
                    {
                        if (e.ViewType == ViewType.Section && Regex.IsMatch(lowerName.ToLower().Trim(), PropertyKeys.DefaultSectionViewPattern()))
                        {
                            views.Add(e.Id);
                        }
                    }
                }
            }

            return views;
        }

        /// <summary>
        /// Получить неиспользуемые элементы
        /// </summary>
        private static ICollection<ElementId> GetUnusedElementIds(Document document, bool recursiveDeletion = false)
        {
            // An empty category set is passed, and Revit's own unused-element query decides which
            // ids come back. The recursiveDeletion argument does not change the result.
            if (TransmitWorkflow.IsBatchRunning) return new List<ElementId>();
            return document.GetUnusedElements(new HashSet<ElementId>());
        }

        /// <summary>
        /// очистка данных в документе согласно доп. параметрам
        /// </summary>
        /// <param name="document"></param>
        /// <param name="doNotFillMaterials">не собирать данные по материалам если уже собрано</param>
        public static void PurgeMaterialsAndAssets(Document document, bool doNotFillMaterials = false)
        {
            if (TransmitWorkflow.IsBatchRunning) return;
            // Pass true only when CollectMaterialUsage has just run for this same document,
            // because the used lists are static and would otherwise describe an earlier state.
            if (!doNotFillMaterials) CollectMaterialUsage(document);
            // get materials
            List<ElementId> materialIdsToPurge = new List<ElementId>();
            var col4 = new FilteredElementCollector(document).OfClass(typeof(Material));
            // A material is purged when no non-type element reported it through GetMaterialIds.
            foreach (var element in col4.Cast<Material>())
            {
                // it's shared id's list
                if (!usedMaterialIds.Contains(ElementIdConverter.GetIntegerValue(element.Id)))
                {
                    materialIdsToPurge.Add(element.Id);
                }
            }

            col4.Dispose();
            // purge assets
            var col5 = new FilteredElementCollector(document).OfClass(typeof(AppearanceAssetElement));
            List<ElementId> assetIdsToPurge = new List<ElementId>();
            foreach (Element element in col5)
            {
                // Appearance assets not referenced by any used material are purged.
                if (!usedAppearanceAssetIds.Contains(ElementIdConverter.GetIntegerValue(element.Id)))
                {
                    assetIdsToPurge.Add(element.Id);
                }
            }

            col5.Dispose();
            // PropertySetElement structElements
            var col6 = new FilteredElementCollector(document).OfClass(typeof(PropertySetElement));
            List<ElementId> structPropertySetElementIdsToPurge = new List<ElementId>();
            List<ElementId> heatPropertySetElementIdsToPurge = new List<ElementId>();
            foreach (Element element in col6)
            {
                // A property set element is kept when any used material references it as either
                // its structural asset or its thermal asset; otherwise its id is added to the
                // delete lists.
                int id = ElementIdConverter.GetIntegerValue(element.Id);
                // struct
                if (!usedStructuralAssetIds.Contains(id) && !usedThermalAssetIds.Contains(id))
                {
                    structPropertySetElementIdsToPurge.Add(element.Id);
                }

                // heat
                if (!usedThermalAssetIds.Contains(id) && !usedStructuralAssetIds.Contains(id))
                {
                    heatPropertySetElementIdsToPurge.Add(element.Id);
                }
            }

            col6.Dispose();
            // One transaction runs all four delete steps, in the order materials, appearance
            // assets, structural assets and thermal assets; each step name goes into the checkout
            // log.
            using (Transaction transaction = new Transaction(document, PropertyKeys.PurgeMaterialsTransaction()))
            {
                transaction.Start();
                DeleteElements(document, materialIdsToPurge, PropertyKeys.PurgeMaterialsStep());
                DeleteElements(document, assetIdsToPurge, PropertyKeys.PurgeAppearanceAssetsStep());
                DeleteElements(document, structPropertySetElementIdsToPurge, PropertyKeys.PurgeStructuralAssetsStep());
                DeleteElements(document, heatPropertySetElementIdsToPurge, PropertyKeys.PurgeThermalAssetsStep());
                transaction.Commit();
            }
        }

        /// <summary>
        /// dependent!
        /// сбор данных об используемых ассетах и материаллах в элементах
        /// </summary>
        public static void CollectMaterialUsage(Document document)
        {
            // Refills the four used-id lists from scratch so that no ids from an earlier document
            // remain.
            usedMaterialIds.Clear();
            usedAppearanceAssetIds.Clear();
            usedStructuralAssetIds.Clear();
            usedThermalAssetIds.Clear();
            var col = new FilteredElementCollector(document)
                .WhereElementIsNotElementType();
            foreach (Element element in col)
            {
                // GetMaterialIds is called twice for each element: with true it returns paint
                // materials, with false the element's other materials.
                List<bool> inst = new List<bool>() { true, false };
                foreach (var b in inst)
                {
                    foreach (var materialId in element.GetMaterialIds(b))
                    {
                        usedMaterialIds.Add(ElementIdConverter.GetIntegerValue(materialId));
                        Material mat = document.GetElement(materialId) as Material;
                        if (mat == null) continue;
                        // A material without one of the assets contributes InvalidElementId's
                        // integer value, which matches no real element and so changes nothing.
                        usedAppearanceAssetIds.Add(ElementIdConverter.GetIntegerValue(mat.AppearanceAssetId));
                        usedStructuralAssetIds.Add(ElementIdConverter.GetIntegerValue(mat.StructuralAssetId));
                        usedThermalAssetIds.Add(ElementIdConverter.GetIntegerValue(mat.ThermalAssetId));
                        // The Material wrapper is disposed once its three asset ids have been
                        // read.
                        mat.Dispose();
                    }
                }
            }

            col.Dispose();

            // Duplicates build up because many elements share materials; Distinct reduces each
            // list to one entry per id.
            usedMaterialIds = usedMaterialIds.Distinct().ToList();
            usedAppearanceAssetIds = usedAppearanceAssetIds.Distinct().ToList();
            usedStructuralAssetIds = usedStructuralAssetIds.Distinct().ToList();
            usedThermalAssetIds = usedThermalAssetIds.Distinct().ToList();
        }

        /// <summary>
        /// поиск фильтров видов и шаблонов видов
        /// </summary>
        public static List<ElementId> GetUnusedViewFiltersAndTemplates(Document document, bool viewTemplatesCondition,
            bool filtersCondition)
        {
            // Returns view templates that no view uses, and filters that no view applies, for the
            // caller to delete.
            if (TransmitWorkflow.IsBatchRunning) return new List<ElementId>();
            List<ElementId> ids = new List<ElementId>();
            // Ids are kept as strings from ElementId.ToString, so membership tests compare text.
            List<string> viewTemplateIds = new List<string>();
            List<string> viewTemplateSetterIds = new List<string>();
            List<string> filterIds = new List<string>();

            // The collector includes templates, so filters applied only on templates still count
            // as used.
            var col = new FilteredElementCollector(document).OfClass(typeof(View));
            foreach (View element in col)
            {
                // в револт возвращаются не все фильры, связанные с видом, поэтому дополнительно просматриваем список в элементах имеющихся
                if (filtersCondition && element.AreGraphicsOverridesAllowed())
                {
                    // добавляем все используемые фильтры видов
                    foreach (ElementId filterId in element.GetFilters())
                    {
                        // Filters are read only from views that allow graphics overrides, since
                        // GetFilters is taken only where overrides are allowed.
                        if (!filterIds.Contains(filterId.ToString()))
                        {
                            filterIds.Add(filterId.ToString());
                        }
                    }
                }

                if (viewTemplatesCondition)
                {
                    if (element.IsTemplate)
                    {
                        // добавляем все id шаблонов
                        if (!viewTemplateIds.Contains(element.Id.ToString()))
                        {
                            viewTemplateIds.Add(element.Id.ToString());
                        }
                    }
                    else
                    {
                        // добавляем id идентификаторы видов, которые ограничиваются на редактирование
                        ElementId viewTemplateId = element.ViewTemplateId;
                        // A view without a template reports InvalidElementId rather than null, so
                        // its string goes into the used list; no template has that id, so it has
                        // no effect.
                        if (viewTemplateId == null)
                        {
                            continue;
                        }

                        if (!viewTemplateSetterIds.Contains(viewTemplateId.ToString()))
                        {
                            viewTemplateSetterIds.Add(viewTemplateId.ToString());
                        }
                    }
                }
            }

            // remove sets from array
            if (viewTemplatesCondition)
            {
                // For example, with templates 101 and 102, where only 101 is used by a view, id
                // 102 is returned. The string is parsed back to an int to rebuild the ElementId.
                foreach (var viewTemplateId in viewTemplateIds)
                {
                    // не добавляем в список, если id устанавливает шаблон вида
                    if (viewTemplateSetterIds.Contains(viewTemplateId.ToString()))
                    {
                        continue;
                    }

                    ids.Add(new ElementId(int.Parse(viewTemplateId)));
                }
            }

            if (filtersCondition)
            {
                // Every ParameterFilterElement not seen on any view is added.
                col = new FilteredElementCollector(document).OfClass(typeof(ParameterFilterElement));
                foreach (Element element in col)
                {
                    // возможно стоило учесть, что id шаблонов не могут задавать фильтры, но с другой стороны они могут быть задавать и их необходимо удалять.
                    if (!filterIds.Contains(element.Id.ToString()))
                    {
                        ids.Add(element.Id);
                    }
                }
            }

            return ids;
        }

        /// <summary>
        /// Returns true when the view-specific import would not show in the view. Each check that
        /// proves it hidden returns early, in order: view kind, import categories, presence in the
        /// view, subcategories, hiding and category visibility, then the crop region.
        /// </summary>
        public static bool IsImportHiddenInView(ImportInstance importF, View v, Document document)
        {
            // Templates, and views without a detail level that are not sheets, are reported as
            // hidden without further checks.
            if (v.IsTemplate || (!v.HasDetailLevel() && !(v.ViewType == ViewType.DrawingSheet)))
            {
                return true;
            }

            // if import instances are hidden at view level
            if (v.AreImportCategoriesHidden)
            {
                return true;
            }

            // A collector scoped to the view returns only elements visible in it, so an import
            // missing from it is hidden.
            ICollection<ElementId> visibleElementIds
                = new FilteredElementCollector(document, v.Id).ToElementIds();
            if (!visibleElementIds.Contains(importF.Id))
            {
                return true;
            }

            // if import category is hidden at view level
            bool hidden = true;
            // The import counts as hidden only if every subcategory is hidden in the view; an
            // import with no subcategories keeps hidden = true.
            foreach (Category subcat in importF.Category.SubCategories)
            {
                bool isHided = v.GetCategoryHidden(subcat.Id);
                if (!isHided)
                {
                    hidden = false;
                    break;
                }
            }

            if (hidden)
            {
                return true;
            }

            // crop box
            if (!v.CropBoxActive)
            {
                // Without an active crop region, the result comes from the element's own hidden
                // state and then from each category up the parent chain that allows visibility
                // control in the view.
                bool hidden2 = importF.IsHidden(v);
                if (!hidden2)
                {
                    Category cat = importF.Category;
                    while (cat != null && !hidden2)
                    {
                        if (cat.get_AllowsVisibilityControl(v))
                        {
                            hidden2 = !cat.get_Visible(v);
                        }

                        cat = cat.Parent;
                    }
                }

                return hidden2;
            }

            // import instances is behind crop box
            BoundingBoxXYZ cropBoxBoundingBox = v.CropBox;
            // Both corners of the import's box are moved into the crop box's own coordinates with
            // the inverse crop transform, so both boxes can be compared on X and Y.
            BoundingBoxXYZ importFBbox = importF.get_BoundingBox(v);
            Transform t2 = v.CropBox.Transform.Inverse;
            importFBbox.Max = t2.OfPoint(importFBbox.Max);
            importFBbox.Min = t2.OfPoint(importFBbox.Min);
            // The transform can swap corners, so Min and Max are swapped back per axis; Z is set
            // to 0 because only the XY overlap is tested.
            if (importFBbox.Min.X > importFBbox.Max.X)
            {
                XYZ temp = importFBbox.Min;
                importFBbox.Min = new XYZ(importFBbox.Max.X, importFBbox.Min.Y, 0);
                importFBbox.Max = new XYZ(temp.X, importFBbox.Max.Y, 0);
            }

            if (importFBbox.Min.Y > importFBbox.Max.Y)
            {
                XYZ temp = importFBbox.Min;
                importFBbox.Min = new XYZ(importFBbox.Min.X, importFBbox.Max.Y, 0);
                importFBbox.Max = new XYZ(importFBbox.Max.X, temp.Y, 0);
            }

            // For example, a crop X range of 0..10 with an import range of 12..15 gives Min.X 12 >
            // Max.X 10, so the import is outside the crop and counts as hidden.
            bool visible = !(importFBbox.Min.X > cropBoxBoundingBox.Max.X
                             || importFBbox.Max.X < cropBoxBoundingBox.Min.X
                             || importFBbox.Min.Y > cropBoxBoundingBox.Max.Y
                             || importFBbox.Max.Y < cropBoxBoundingBox.Min.Y);
            if (!visible)
            {
                return true;
            }

            return false;
        }

        public static List<ElementId> GetHiddenElements(Document document)
        {
            // Returns view-specific elements that are hidden in at least one non-template,
            // non-system view, with each id listed once.
            if (TransmitWorkflow.IsBatchRunning) return new List<ElementId>();
            List<ElementId> elementIds = new List<ElementId>();
            var categoriesToPurgeGeometry = new List<ElementId>();
            // Every document category whose type is not excluded is used to build the
            // multicategory filter.
            foreach (Category c in document.Settings.Categories)
            {
                if (!excludedCategoryTypes.Contains(c.CategoryType))
                {
                    categoriesToPurgeGeometry.Add(c.Id);
                }
            }

            var cf = new ElementMulticategoryFilter(categoriesToPurgeGeometry);
            var views = new FilteredElementCollector(document)
                .OfClass(typeof(View))
                .WhereElementIsNotElementType()
                .Cast<View>()
                .Where(a => !a.IsTemplate && !systemViewTypes.Contains(a.ViewType));
            FilteredElementCollector modelElementsCol = new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .WherePasses(cf);

            Stopwatch sw = new Stopwatch();
            sw.Start();
            // 900000 ms is fifteen minutes; the limit is checked only before each view, so the
            // view being scanned always runs to the end.
            int timer = 900000;
            foreach (View v in views)
            {
                if (sw.ElapsedMilliseconds > timer)
                {
                    break;
                }

                // The same collector is enumerated again for each view.
                foreach (Element element in modelElementsCol)
                {
                    // Only elements with ViewSpecific set are tested, and IsHidden reports
                    // elements hidden in that view.
                    if (element.ViewSpecific && element.IsHidden(v))
                    {
                        elementIds.Add(element.Id);
                    }
                }
            }

            elementIds = elementIds.Distinct().ToList();
            return elementIds;
        }

        public static List<ElementId> GetHiddenImports(Document document)
        {
            // Returns view-specific imports that do not show in their owner view.
            if (TransmitWorkflow.IsBatchRunning) return new List<ElementId>();
            List<ElementId> elementIds = new List<ElementId>();
            var col = new FilteredElementCollector(document)
                .OfClass(typeof(ImportInstance))
                .WhereElementIsNotElementType();

            foreach (ImportInstance importF in col)
            {
                // Imports placed in the model rather than in one view are never returned.
                if (!importF.ViewSpecific)
                {
                    continue;
                }

                bool isHidden;
                View v = document.GetElement(importF.OwnerViewId) as View;
                // For crop-checked view types, an import with no bounding box in its view counts
                // as hidden; otherwise IsImportHiddenInView decides.
                if (cropCheckedViewTypes.Contains(v.ViewType))
                {
                    if (importF.get_BoundingBox(v) != null)
                    {
                        isHidden = IsImportHiddenInView(importF, v, document);
                    }
                    else
                    {
                        isHidden = true;
                    }
                }
                else
                {
                    // For other view types, the import's own hidden state is checked first, then
                    // the category chain.
                    isHidden = importF.IsHidden(v);
                    if (!isHidden)
                    {
                        Category cat = importF.Category;
                        int iterCount = 0;
                        // At most five category levels are checked. A get_Visible call that throws
                        // is ignored, and the walk moves on to the parent category.
                        while (cat != null && !isHidden && iterCount < 5)
                        {
                            try
                            {
                                isHidden = !cat.get_Visible(v);
                            }
                            catch (Exception)
                            {
                                // ignored
                            }

                            cat = cat.Parent;
                            iterCount++;
                        }
                    }
                }
                // purge geometry
                if (isHidden)
                {
                    elementIds.Add(importF.Id);
                }
            }

            return elementIds;
        }

        public static List<ElementId> GetCategoriesWithoutPlanViews(Document document)
        {
            // Returns every area and area scheme line, but only when the document has no area plan
            // at all; with one or more area plans the list is empty.
            if (TransmitWorkflow.IsBatchRunning) return new List<ElementId>();
            var areaPlans = new FilteredElementCollector(document)
                .OfClass(typeof(ViewPlan))
                .Cast<ViewPlan>()
                .Where(view => view.ViewType == ViewType.AreaPlan)
                .ToList();
            if (areaPlans.Count > 0)
                return new List<ElementId>();
            ICollection<ElementId> areaIds = new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_Areas)
                .WhereElementIsNotElementType()
                .ToElementIds();
            ICollection<ElementId> areaSchemeLineIds = new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_AreaSchemeLines)
                .WhereElementIsNotElementType()
                .ToElementIds();
            return areaIds.Concat(areaSchemeLineIds).ToList();
        }

        public static List<ElementId> GetUnusedSchedulesAndViews(Document document)
        {
            // Returns views and schedules that are not placed on sheets, skipping schedules
            // referenced from sheets, templates, types in skippedViewTypes and title block
            // revision schedules.
            if (TransmitWorkflow.IsBatchRunning) return new List<ElementId>();
            // не удалять ревизионные ведомости
            var col3 = new FilteredElementCollector(document).OfClass(typeof(ScheduleSheetInstance));
            // Schedule ids come both from schedule instances and from views placed on sheets; a
            // schedule found in either way is kept.
            List<int> scheduleIdsFromSheets = new List<int>();
            // использовать айдишники, чтобы исключить дубликаты
            foreach (ScheduleSheetInstance x in col3)
            {
                scheduleIdsFromSheets.Add(ElementIdConverter.GetIntegerValue(x.ScheduleId));
            }

            List<int> schedulesOnSheets = new List<int>();
            var col2 = new FilteredElementCollector(document)
                .OfClass(typeof(ViewSheet))
                .WhereElementIsNotElementType();
            foreach (ViewSheet s in col2)
            {
                foreach (ElementId vid in s.GetAllPlacedViews())
                {
                    View v = document.GetElement(vid) as View;
                    if (v.ViewType == ViewType.Schedule)
                    {
                        schedulesOnSheets.Add(ElementIdConverter.GetIntegerValue(vid));
                    }
                }
            }

            var col = new FilteredElementCollector(document).OfClass(typeof(View)).WhereElementIsNotElementType();
            var viewsToPurge = new List<ElementId>();
            foreach (View item in col)
            {
                if (item.IsTemplate) continue;
                int id = ElementIdConverter.GetIntegerValue(item.Id);
                // Matching is on integer ids, so duplicates in the two lists do not matter.
                if (schedulesOnSheets.Contains(id)) continue;
                if (scheduleIdsFromSheets.Contains(id)) continue;
                ViewType tt = item.ViewType;
                if (skippedViewTypes.Contains(tt))
                {
                    continue;
                }

                if (tt == ViewType.Schedule)
                {
                    ViewSchedule revitS = item as ViewSchedule;
                    if (revitS != null)
                    {
                        // Revision schedules that are part of title blocks are always kept.
                        bool schedCondition = revitS.IsTitleblockRevisionSchedule;
                        if (schedCondition)
                        {
                            continue;
                        }
                    }
                }

                Parameter para1 = item.get_Parameter(BuiltInParameter.VIEWER_SHEET_NUMBER);
                Parameter para2 = item.get_Parameter(BuiltInParameter.VIEWER_SHEET_NAME);
                string sheetNumber = para1?.AsString();
                string sheetName = para2?.AsString();
                // A view is returned only when both sheet parameters are missing or null, meaning
                // it has no sheet number and no sheet name.
                if (sheetName == null && sheetNumber == null)
                {
                    viewsToPurge.Add(item.Id);
                }
            }

            return viewsToPurge;
        }

        public static List<ElementId> GetEmptyDraftingViews(Document document)
        {
            // Returns drafting views with no categorised elements, skipping templates and the
            // names and ids kept by PurgeUnusedViews.
            if (TransmitWorkflow.IsBatchRunning) return new List<ElementId>();
            List<ElementId> viewsToPurge = new List<ElementId>();
            var col = new FilteredElementCollector(document)
                .OfClass(typeof(ViewDrafting))
                .WhereElementIsNotElementType();
            foreach (View v in col)
            {
                if (v.IsTemplate) continue;
                int id = ElementIdConverter.GetIntegerValue(v.Id);
                if (viewIdsToKeep.Contains(id)) continue;
                // если уже найден
                if (viewNamesToKeep.Contains(v.Name.Trim().ToLower()))
                {
                    continue;
                }

                // Counts elements in the view that have a category; elements without one are
                // ignored, so a view containing only such elements is returned.
                int viewElements = new FilteredElementCollector(document, v.Id)
                        .ToElements().Where(b => b.Category != null)
                        .Count()
                    ;
                if (viewElements == 0)
                {
                    viewsToPurge.Add(v.Id);
                }
            }

            return viewsToPurge;
        }

        public static void DeleteUnreferencedElements(Document document)
        {
            // Deletes viewports that no view points to through its SHEET_VIEWPORT parameter.
            if (TransmitWorkflow.IsBatchRunning) return;
            List<int> viewIds = new List<int>();
            var col = new FilteredElementCollector(document).OfClass(typeof(View)).WhereElementIsNotElementType();
            foreach (View v in col)
            {
                Parameter p = v.get_Parameter(BuiltInParameter.SHEET_VIEWPORT);
                if (p == null)
                {
                    continue;
                }

                // Views that report InvalidElementId are not attached to a viewport and add
                // nothing.
                ElementId viewPortValue = p.AsElementId();
                if (viewPortValue == ElementId.InvalidElementId) continue;
                viewIds.Add(ElementIdConverter.GetIntegerValue(viewPortValue));
            }

            List<ElementId> iDs = new List<ElementId>();
            var col2 = new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_Viewports)
                .WhereElementIsNotElementType();
            foreach (Element item in col2)
            {
                // Every viewport whose id is not in that list is queued.
                if (!viewIds.Contains(ElementIdConverter.GetIntegerValue(item.Id)))
                {
                    iDs.Add(item.Id);
                }
            }

            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                // The whole set is deleted in one Document.Delete call, without the per-element
                // checkout and skipping that DeleteElements performs.
                document.Delete(iDs);
                transaction.Commit();
            }
        }
        #endregion

        #region helpers

        public static string GetCallerName()
        {
            StackTrace stackTrace = new StackTrace();
            // Frame 0 is GetCallerName itself and frame 1 is its caller, so AssignImportsToWorkset
            // gets "AssignImportsToWorkset" as its transaction name.
            StackFrame frame = stackTrace.GetFrame(1);
            return frame.GetMethod().Name;
        }

        /// <summary>
        /// удаляет элементы в отдельной транзакции
        /// </summary>
        public static void DeleteElementsInTransaction(Document document, List<ElementId> idsToPurge, string methodName)
        {
            if (TransmitWorkflow.IsBatchRunning) return;
            // The transaction is named "DeleteElementsInTransaction" by GetCallerName, while
            // methodName is passed to DeleteElements only for the checkout log message.
            using (Transaction transaction = new Transaction(document, GetCallerName()))
            {
                transaction.Start();
                DeleteElements(document, idsToPurge, methodName);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Получить неразмещенные помещения
        /// </summary>
        public static List<ElementId> GetRoomsWithoutLocation(Document document)
        {
            // A room counts as unplaced when it has no Location and its ROOM_AREA is exactly 0;
            // both conditions must hold.
            if (TransmitWorkflow.IsBatchRunning) return new List<ElementId>();
            List<ElementId> ids = new List<ElementId>();
            foreach (var element in new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Rooms))
            {
                Room r = (Room)element;
                if (r.Location == null && r.get_Parameter(BuiltInParameter.ROOM_AREA).AsDouble() == 0)
                {
                    ids.Add(r.Id);
                }
            }

            return ids;
        }

        public static List<ElementId> GetAreasWithoutLocation(Document document)
        {
            // Uses the same test as GetRoomsWithoutLocation, applied to non-type elements of the
            // Areas category.
            if (TransmitWorkflow.IsBatchRunning) return new List<ElementId>();
            List<ElementId> ids = new List<ElementId>();
            foreach (var element in new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Areas)
                         .WhereElementIsNotElementType())
            {
                Area r = (Area)element;
                if (r.Location == null && r.get_Parameter(BuiltInParameter.ROOM_AREA).AsDouble() == 0)
                {
                    ids.Add(r.Id);
                }
            }

            return ids;
        }
        #endregion
    }
}
